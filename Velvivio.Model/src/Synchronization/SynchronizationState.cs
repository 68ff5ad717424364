using System;

namespace Velvivio.Model.Synchronization
{
    /// <summary>
    /// Result of the last sync, with separate outcomes for receiving and sending data.
    /// </summary>
    public class SynchronizationState : ISynchronizationState
    {
        public DateTime LastSynchronizationDate { get; set; }
        public SynchronizationStatusEnum GettingStatus { get; set; }
        public SynchronizationStatusEnum SendingStatus { get; set; }

        /// <summary>
        /// Cette méthode permet de résumer le status de synchronization à partir du status de la récupération et de l'envoi des données
        /// Si les deux ont réussi, alors la synchronisation est un succès
        /// Si la récupération a réussi et que l'envoi est incomplet, alors la synchronisation est un succès partielle
        /// Sinon, la synchronisation est en erreur
        /// </summary>
        /// <returns></returns>
        public SynchronizationStatusEnum GetUnifiedStatus()
        {
            // Only a successful receive can give a non-error result. A failed receive is an error
            // whatever the send outcome.
            if (GettingStatus == SynchronizationStatusEnum.Success && SendingStatus == SynchronizationStatusEnum.Success) return SynchronizationStatusEnum.Success;
            // A successful receive with an incomplete send reports Incomplete. Any other send
            // outcome reports Error.
            if (GettingStatus == SynchronizationStatusEnum.Success && SendingStatus == SynchronizationStatusEnum.Incomplete) return SynchronizationStatusEnum.Incomplete;
            return SynchronizationStatusEnum.Error;
        }

        public string GetFormattedDate()
        {
            // Day and month only, no year. Example: 5 March at 14:07 shows as "05/03 - 14:07".
            return LastSynchronizationDate.ToString("dd/MM - HH:mm");
        }
    }
}
