/*
 * Node of a part-category tree with a fixed id, catalog, label and optional parent id, plus
 * replaceable Children and Parts collections. Both collections start null until assigned. Their
 * setters raise a property-changed event only when a different instance is assigned. Changes made
 * inside a collection are reported by ObservableCollection itself.
 */
using Velvivio.Model.Part;
using System;
using System.Collections.ObjectModel;
using Telerik.XamarinForms.Common;

namespace Velvivio.Model.PartCategory
{
	public class PartCategoryModel : NotifyPropertyChangedBase, IPartCategory
	{
		private ObservableCollection<IPartCategory> _children;
		private ObservableCollection<IPart> _parts;

		public PartCategoryModel(Guid id, Guid catalogId, string label, Guid? parentCategoryId)
		{
			Id = id;
			CatalogId = catalogId;
			Label = label;
			ParentCategoryId = parentCategoryId;
		}

		public Guid Id { get; }

		public Guid CatalogId { get; }

		public string Label { get; }

		public Guid? ParentCategoryId { get; }

		public ObservableCollection<IPartCategory> Children
		{
			get => _children;
			set
			{
				if (_children == value)
				{
					return;
				}

				_children = value;
				OnPropertyChanged();
			}
		}

		public ObservableCollection<IPart> Parts
		{
			get => _parts;
			set
			{
				if (_parts == value)
				{
					return;
				}

				_parts = value;
				OnPropertyChanged();
			}
		}
	}
}
