/*
 * Shared contract for helpers in the expression engine. Each helper carries a type, a parent, a
 * view layout and a list of subscribers that it triggers, either all at once or for one property.
 * Properties are read as expression values or raw objects and written through SetProperty, which
 * returns a bool. Cleanup, subscriber cleaning and triggering all take the root helper as context,
 * which GetRoot supplies.
 */
namespace BRINEMEX.Infrastructure.Interfaces {
    using System.Collections;
    using System.Collections.Generic;
    using BRINEMEX.Infrastructure.Enums;
    using BRINEMEX.Infrastructure.Interfaces;

    /// <summary>
    /// It is the backbone to the expression evaluation engine 
    /// It it shared by Global Helper and Structure Helper
    /// </summary>
    public interface IBaseHelper {
        HelperType Type { get; }

        IBaseHelper Parent { get; set; }

        IViewHelper Layout { get; set; }

        List<IExpressionSubscribe> Subscribers { get; }

        /// <summary>
        /// The recurse flag defaults to false.
        /// </summary>
        void TriggerSubscribers(IRootHelper context, bool recurse = false);

        void TriggerSubscribersProperty(IRootHelper context, ExpressionProperty property);

        IExpressionValue GetProperty(ExpressionProperty prop);

        object GetPropertyValue(ExpressionProperty prop);

        /// <summary>
        /// The triggered flag defaults to false.
        /// </summary>
        bool SetProperty(ExpressionProperty prop, object setter, bool triggered = false);

        IEnumerable<IStructureItem> FindKeywords(System.Func<IStructureItem, bool> func);

        void SubscribeNotify(IViewHelper view);
        void UnSubscribeNotify(IViewHelper view);

        IRootHelper GetRoot();

        void CleanSubscribers(IRootHelper context);

        void Cleanup(IRootHelper context);

        IBaseHelper LinkedCompare { get; }
        /// <summary>
        /// LinkTo accepts another helper as its source, and LinkedCompare exposes a helper for
        /// reading.
        /// </summary>
        void LinkTo(IBaseHelper source);
    }
}
