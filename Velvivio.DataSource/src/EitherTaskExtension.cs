using System.Threading.Tasks;
using Velvivio.Toolkit;

namespace Velvivio.DataSource
{
    public static class EitherTaskExtension
    {
        /// <summary>
        /// Awaits the result and keeps its right side, as IEither.ToR does.
        /// </summary>
        public static async Task<IRight<TR>> ToR<TL, TR>(this Task<IEither<TL, TR>> either)
            => (await either.ConfigureAwait(false)).ToR();
    }
}
