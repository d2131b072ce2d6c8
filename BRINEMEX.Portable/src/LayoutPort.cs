/*
 * Deep-copies a layout tree from its interfaces into x-typed objects. CopyArea builds a content,
 * fieldset or section object from the area's Type; sections recurse through their Layouts via
 * CopyAreas, fieldsets copy their items, and inputs copy their options, which recurse through
 * Contents. CopyArea catches every exception and returns null, so a failure anywhere inside an
 * area becomes a null entry in its parent's list. Position, meta and class lists keep null as
 * null.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Portable.Layout;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable
{
	public static partial class LayoutPort { 
		public static List<xArea> CopyAreas(IEnumerable<ILayoutArea> source) { 
			var ret = new List<xArea>();
			foreach(var s in source) { 
				ret.Add(LayoutPort.CopyArea(s));
			}
			return ret;
		}
		public static xArea CopyArea(ILayoutArea s) {
			try {
				xArea ret = null;
				// Any other LayoutType leaves ret null. The ID assignment below then throws, and
				// the catch returns null, so such areas come back as null.
				switch(s.Type) { 
					case LayoutType.Content: ret = new xContent { 
						Content = (s as ILayoutContent).Content,
						Position = LayoutPort.CopyPosition(s.Position),
						Classes = LayoutPort.CopyClasses(s.Classes),
						Meta = LayoutPort.CopyMeta(s.Meta),
					}; break;
					case LayoutType.Fieldset: ret = new xFieldset { 
						Inputs = LayoutPort.CopyItems((s as ILayoutFieldset).Inputs),
						EnumValue = (s as ILayoutFieldset).EnumValue,
						Position = LayoutPort.CopyPosition(s.Position),
						Classes = LayoutPort.CopyClasses(s.Classes),
						Meta = LayoutPort.CopyMeta(s.Meta),
					}; break;
					case LayoutType.Section: ret = new xSection { 
						Layouts = LayoutPort.CopyAreas((s as ILayoutSection).Layouts),
						ExpandOn = CommonPort.CopyIdentifierPath((s as ILayoutSection).ExpandOn),
						Position = LayoutPort.CopyPosition(s.Position),
						Classes = LayoutPort.CopyClasses(s.Classes),
						Meta = LayoutPort.CopyMeta(s.Meta),
					}; break;
				}
				// ID and Type are set after the switch so that every kind of area gets them.
				ret.ID = CommonPort.CopyIdentifier(s.ID);
				ret.Type = s.Type;
				return ret;
			} catch(Exception) {
				return null;
			}
		}
		public static List<xItem> CopyItems(this IEnumerable<ILayoutItem> source) { 
			var ret = new List<xItem>();
			foreach(var s in source) { 
				ret.Add(LayoutPort.CopyItem(s));
			}
			return ret;
		}
		public static xItem CopyItem(ILayoutItem s) { 
			xItem ret = null;
			// IsInput alone decides the subclass, and the casts assume that such items implement
			// ILayoutInput. The common fields are filled below for both kinds.
			if(s.IsInput) { 
				ret = new xInput {
					Options = LayoutPort.CopyOptions((s as ILayoutInput).Options),
					Validation = CommonPort.CopyValidationPropertys((s as ILayoutInput).Validation)
				};
			} else { 
				ret = new xItem { };
			}
			ret.Content = s.Content;
			ret.Description = s.Description;
			ret.ID = s.ID;
			ret.IsInput = s.IsInput;
			ret.Type = s.Type;
			ret.Width = s.Width;
			ret.Height = s.Height;
			return ret;
		}
		public static xPosition CopyPosition(IPosition s) { 
			if(s == null) { return null; }
			return new xPosition {
				Left = s.Left,
				Top = s.Top,
				Right = s.Right,
				Bottom = s.Bottom,
				Width = s.Width,
				Height = s.Height
			};
		}
		/// <summary>
		/// Null stays null so that a missing meta list can be told apart from an empty one, which
		/// becomes an empty list.
		/// </summary>
		public static List<xMeta> CopyMeta(IEnumerable<IMeta> s) {
			if(s == null) { return null; }
			var ret = new List<xMeta>();
			foreach(var item in s) {
				ret.Add(new xMeta { Data = item.Data, Value = item.Value });
			}
			return ret;
		}
		/// <summary>
		/// A null class list stays null, as meta does.
		/// </summary>
		public static List<LayoutStyle> CopyClasses(this IEnumerable<LayoutStyle> s) {
			if(s == null) { return null; }
			return new List<LayoutStyle>(s);
		}
		/// <summary>
		/// The recursion through CopyOption stops only on an empty sequence, so a leaf option needs
		/// an empty, not null, Contents.
		/// </summary>
		public static List<xOption> CopyOptions(IEnumerable<IOption> source) {
			var ret = new List<xOption>();
			foreach(var s in source) { 
				ret.Add(LayoutPort.CopyOption(s));
			}
			return ret;
		}
		public static xOption CopyOption(IOption s) {
			return new xOption {
				Contents = LayoutPort.CopyOptions(s.Contents),
				Text = s.Text,
				Value = s.Value,
			};
		}
	}
}
