/*
 * Turns interface-typed diagnostics, help entries, links, messages and tax services into new
 * x-type objects by assigning their properties. Each list method walks its source in order and
 * calls the matching single-item copier once per element. Links recurse through their child items,
 * so a whole link tree is rebuilt. No state is shared, and the methods can be called in any order.
 */
using System;
using System.Collections.Generic;
using BRINEMEX.Portable.Other;
using BRINEMEX.Portable.Online;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.DDM;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.Portable
{
	public static class OtherPort { 
		/// <summary>
		/// A null source throws; each element is copied one to one, keeping order.
		/// </summary>
		public static List<xDiagnostic> CopyDiagnostics(IEnumerable<IDisplayableDiagnostic> source) {
			var ret = new List<xDiagnostic>();
			foreach(var s in source) { 
				ret.Add(OtherPort.CopyDiagnostic(s));
			}
			return ret;
		}
		/// <summary>
		/// A null element throws as soon as its members are read; the list copier does not filter
		/// nulls.
		/// </summary>
		public static xDiagnostic CopyDiagnostic(IDisplayableDiagnostic s) {
			return new xDiagnostic {
				Details = s.Details,
				Location = CommonPort.CopyLocation(s.Location),
				Summary = s.Summary,
				Title = s.Title,
				DescriptorID = s.DescriptorID,
				Type = s.Type,
				ApplicantID = s.ApplicantID,
			};
		}
		/// <summary>
		/// A null source throws here too, and the result has one help entry per source element in
		/// source order.
		/// </summary>
		public static List<xHelp> CopyHelps(IEnumerable<IHelpObject> source) { 
			var ret = new List<xHelp>();
			foreach(var s in source) { 
				ret.Add(OtherPort.CopyHelp(s));
			}
			return ret;
		}
		public static xHelp CopyHelp(IHelpObject s) { 
			return new xHelp {
				ID = s.ID,
				Link = s.Link,
				Title = s.Title,
				Types = s.Types,
				Description = s.Description	
			};
		}
		/// <summary>
		/// CopyLink calls this for each level of children, so the result holds the full link tree
		/// below each source item.
		/// </summary>
		public static List<xLink> CopyLinks(IEnumerable<ILinkItem> source) { 
			var ret = new List<xLink>();
			foreach(var s in source) { 
				ret.Add(OtherPort.CopyLink(s));
			}
			return ret;
		}
		/// <summary>
		/// Child links are copied recursively, so a null Items collection throws.
		/// </summary>
		public static xLink CopyLink(ILinkItem s) {
			return new xLink {
				Description = s.Description,
				ID = s.ID,
				IsEnabled = s.IsEnabled,
				IsVisible = s.IsVisible,
				Items = OtherPort.CopyLinks(s.Items),
				Label = s.Label,
				Number = s.Number,
				Tooltip = s.Tooltip,
			};
		}
		public static List<xMessage> CopyMessages(IEnumerable<IMessageBase> source) {
			var ret = new List<xMessage>();
			foreach(var s in source) { 
				ret.Add(OtherPort.CopyMessage(s));
			}
			return ret;
		}
		/// <summary>
		/// Level and TimeStamp are carried over to the copy, and Message, Description and Appendix
		/// of a description message.
		/// </summary>
		public static xMessage CopyMessage(IMessageBase s) {
			// A message that is not an IMessageDescription keeps the new xMessage's defaults for
			// Message, Description and Appendix.
			var ret = new xMessage();
			ret.Level = s.Level;
			ret.TimeStamp = s.TimeStamp;
			// The as-cast gives null instead of throwing for other message types, which the check
			// below relies on.
			var d = s as IMessageDescription;
			if(d != null) {
				ret.Message = d.Message;
				ret.Description = d.Description;
				ret.Appendix = d.Appendix;
			}
			return ret;
		}
		/// <summary>
		/// A null service stays null.
		/// </summary>
		public static xTaxService CopyTaxService(this ITaxService s) {
			if(s == null) { return null; }
			return new xTaxService {
				Jurisdiction = s.Jurisdiction,
				Name = s.Name,
				Active = s.Active,
				Unlimited = s.Unlimited,
				Effective = s.Effective,
				Ending = s.Ending,
				ID = s.ID,
				ShortID = s.ShortID,
			};
		}
	}
}
