/*
 * Holds an intervention type with its settings already parsed into enums: category, how time spent
 * is calculated and rounded, the minimum time, and how VAT applies. The constructor copies each
 * argument into a get-only property without checks. Vat keeps the caller's list itself, not a
 * copy, so later changes to that list show through here. Name, Color and Category are the values
 * that InterventionTypeSelected takes from a type.
 */
using System;
using System.Collections.Generic;

namespace Velvivio.Model.Intervention.Type
{
	public class InterventionTypeModel : IInterventionType
	{
		public InterventionTypeModel(
			Guid id,
			string name,
			string color,
			InterventionTypeCategoryEnum category,
			bool isDefault,
			bool notAddTravelPackage,
			CalculatingTimeSpentTypeEnum calculatingTimeSpentType,
			RoundedUnitTypeEnum roundedUnitType,
			int? minimumTimeSpent,
			RoundedUnitTypeEnum roundedUnitTypeOffered,
			VatRateTypeEnum vatRateType,
			IList<float> vat, bool isSmsNotificationEnabled, bool isSynchronizationEnabled)
		{
			Id = id;
			Name = name;
			Color = color;
			Category = category;
			IsDefault = isDefault;
			NotAddTravelPackage = notAddTravelPackage;
			CalculatingTimeSpentType = calculatingTimeSpentType;
			// Both rounding fields use RoundedUnitTypeEnum. ToMin turns that enum into 15, 30 or
			// 60 minutes, or into 0 for Unknown.
			RoundedUnitType = roundedUnitType;
			MinimumTimeSpent = minimumTimeSpent;
			RoundedUnitTypeOffered = roundedUnitTypeOffered;
			VatRateType = vatRateType;
			Vat = vat;
			IsSmsNotificationEnabled = isSmsNotificationEnabled;
			IsSynchronizationEnabled = isSynchronizationEnabled;
		}

		private Guid Id { get; }
		public string Name { get; }
		public string Color { get; }
		public InterventionTypeCategoryEnum Category { get; }
		public bool IsDefault { get; }
		public bool NotAddTravelPackage { get; }
		public CalculatingTimeSpentTypeEnum CalculatingTimeSpentType { get; }
		public RoundedUnitTypeEnum RoundedUnitType { get; }
		public int? MinimumTimeSpent { get; }
		public RoundedUnitTypeEnum RoundedUnitTypeOffered { get; }
		public VatRateTypeEnum VatRateType { get; }
		public IList<float> Vat { get; }
		public bool IsSmsNotificationEnabled { get; }
		public bool IsSynchronizationEnabled { get; }
	}
}
