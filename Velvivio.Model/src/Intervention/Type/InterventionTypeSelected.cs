/*
 * Captures the name, colour and category of the type chosen for an intervention. It can be built
 * from a stored raw record or from a full type. For a raw record, the name goes through TryTrim
 * and the category text is parsed. For a type, the values are taken as they are. ToRaw turns the
 * category back into text, so an unrecognised raw category comes back as "other".
 */
using Velvivio.Model.Intervention.Raw;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Model.Intervention.Type
{
	public class InterventionTypeSelected : IInterventionTypeSelected
	{
		/// <summary>
		/// typeSelected must be non-null, because its properties are read directly.
		/// </summary>
		public InterventionTypeSelected(InterventionTypeSelectedRaw typeSelected)
			: this(
				typeSelected.Name.TryTrim(),
				typeSelected.Color,
				InterventionTypeCategoryHelper.ToEnum(typeSelected.Category))
		{ }

		public InterventionTypeSelected(IInterventionType type)
			: this(type.Name, type.Color, type.Category)
		{ }

		private InterventionTypeSelected(string name, string color, InterventionTypeCategoryEnum category)
		{
			Name = name;
			Color = color;
			Category = category;
		}

		public string Name { get; }
		public string Color { get; }
		public InterventionTypeCategoryEnum Category { get; }

		/// <summary>
		/// True for Maintenance and CustomMaintenance. False for Reparation and Other.
		/// </summary>
		public bool IsMaintenanceType
		{
			get
			{
				switch (Category)
				{
					case InterventionTypeCategoryEnum.Maintenance: return true;
					case InterventionTypeCategoryEnum.CustomMaintenance: return true;
					default: return false;
				}
			}
		}

		public InterventionTypeSelectedRaw ToRaw() => new InterventionTypeSelectedRaw
		{
			Name = Name,
			Color = Color,
			Category = Category.AsString(),
		};
	}
}
