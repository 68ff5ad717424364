/*
 * Converts intervention type categories between the enum and text codes. Unlike the other helpers,
 * neither direction produces Unknown. Unmatched enum values are written as "other", and unmatched
 * or null text is read as Other. So an unrecognised category from the payload survives as Other.
 */
namespace Velvivio.Model.Intervention.Type
{
	public static class InterventionTypeCategoryHelper
	{
		private const string Maintenance = "maintenance";
		private const string Reparation = "reparation";
		private const string CustomMaintenance = "custom_maintenance";
		private const string Other = "other";

		/// <summary>
		/// Example: Other and any value beyond the three named ones both give "other". Because of
		/// this, calling AsString and then ToEnum always ends at a named category.
		/// </summary>
		public static string AsString(this InterventionTypeCategoryEnum category)
		{
			switch (category)
			{
				case InterventionTypeCategoryEnum.Maintenance: return Maintenance;
				case InterventionTypeCategoryEnum.Reparation: return Reparation;
				case InterventionTypeCategoryEnum.CustomMaintenance: return CustomMaintenance;
				default: return Other;
			}
		}

		public static InterventionTypeCategoryEnum ToEnum(string category)
		{
			switch (category)
			{
				case Maintenance: return InterventionTypeCategoryEnum.Maintenance;
				case Reparation: return InterventionTypeCategoryEnum.Reparation;
				case CustomMaintenance: return InterventionTypeCategoryEnum.CustomMaintenance;
				default: return InterventionTypeCategoryEnum.Other;
			}
		}
	}
}
