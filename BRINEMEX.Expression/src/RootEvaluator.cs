/*
 * Runs parsed expression trees against a live document model made of a root helper, globals,
 * table-of-contents items and nested structure keywords, each reached through its helper in a Link
 * property. EvaluatePart dispatches on the part type: blocks and predicates branch on boolean
 * results, methods write values into keywords, globals, toc pages or the header, functions compute
 * a value from their evaluated parameters, and objects read values located by the Navigate
 * methods. The Bind methods attach or re-parent helpers and can register subscriptions, and the
 * Eval methods then run each item's expressions with the item's Link as the owning helper, so
 * binding has to come first. The Subscribe and Unsubscribe methods walk the same tree and add or
 * remove the owning helper on every object an expression reads. Navigation resolves an
 * IdentifierPath from the current helper, the root context, or one or two parents up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Utilities;

namespace BRINEMEX.Expression
{

    ///<summary>
    /// Initiates and manages resolution of expressions.
    ///</summary>
    public static class RootEvaluator
    {

        // ------------------------------------------------------------------
        // Expressions
        // ------------------------------------------------------------------

        #region Expressions

        /// <summary>
        /// Evaluates each of the expressions in an ExpressionRuleSet.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper that owns the expressions.</param>
        /// <param name="rules">ExpressionRuleSet to be evaluated.</param>
        public static void EvaluateRuleSet(IRootHelper context, IBaseHelper helper, IExpressionRuleSet rules)
        {
            // Each expression runs in collection order with triggered set to false; that flag
            // travels down to every SetProperty call the expressions make, so writes done here are
            // not flagged as triggering other properties.
            foreach (var expr in rules.Expressions)
            {
                EvaluateExpression(context, helper, expr, false);
            }
        }

        /// <summary>
        /// Evaluates an expression.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper that owns the expression.</param>
        /// <param name="expression">Expression to be evaluated.</param>
        /// <param name="triggered">Value to determine if property triggers others.</param>
        public static void EvaluateExpression(IRootHelper context, IBaseHelper helper, IExpression expression, bool triggered = true)
        {
            // Variable helpers notify their layout of a global change before anything else, and
            // they do so even when the expression is null and nothing is evaluated.
            if (helper.Type == HelperType.Variable)
            {
                helper.Layout.NotifyChange(ExpressionProperty.Layout_GlobalChange);
            }
            if (expression != null)
            {
                // For an expression owned by a toc helper the caller's context is replaced by that
                // helper's own root, so root-relative paths and header writes resolve against the
                // root returned by GetRoot().
                if (helper.Type == HelperType.Toc)
                {
                    context = helper.GetRoot();
                }
                // The value of the top-level part is dropped; expressions run here only for the
                // writes they perform.
                EvaluatePart(context, helper, expression.GetPart, triggered);
            }
        }

        /// <summary>
        /// Evaluates an expression part.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper that owns the expression.</param>
        /// <param name="part">Part to be evaluated.</param>
        /// <param name="triggered">Value to determine if property triggers others.</param>
        /// <returns>The result of the evaluation, if any.</returns>
        public static IExpressionValue EvaluatePart(IRootHelper context, IBaseHelper helper, IExpressionPart part, bool triggered)
        {
            // A Collection runs its children in order and yields null; Block always yields null
            // from ExecuteBlock; a Value part is returned as itself without copying; any part type
            // not listed throws.
            switch (part.GetType)
            {
                case ExpressionPartType.Collection:
                    // Evaluate all collective parts
                    foreach (var p in (part as IExpressionContainer).GetParts)
                    {
                        // The children's results are discarded, so a Collection never passes a
                        // value up to its caller.
                        EvaluatePart(context, helper, p, triggered);
                    }
                    break;
                case ExpressionPartType.Block:
                    // Evaluate if the predicate is true, else evaluate else (if available)
                    return ExecuteBlock(context, helper, part as IExpressionBlock, triggered);

                case ExpressionPartType.Method:
                    // Update value of specified keyword
                    return ExecuteMethod(context, helper, part as IExpressionMethod, triggered);

                case ExpressionPartType.Function:
                    // Identify indentfied function and resolve function with parameters
                    return EvalFunction(context, helper, part as IExpressionFunction, triggered);

                case ExpressionPartType.Predicate:
                    // Evaluate all predicates together with delimiters
                    return EvalPredicate(context, helper, part as IExpressionPredicate, triggered);

                case ExpressionPartType.Equality:
                    // Evaluate parts of equality statement and then compare
                    return EvalEquality(context, helper, part as IExpressionEquality, triggered);

                case ExpressionPartType.Object:
                    // Evaluate the object expression and return the value if available
                    return EvalObject(context, helper, part as IExpressionObject);

                case ExpressionPartType.Value:
                    // Return the value since it is a definite value
                    return part as IExpressionValue;

                default:
                    throw new Exception("Unrecognized expression part: " + part.GetType.ToString());

            }
            // Only the Collection branch breaks out of the switch, so this null is the value every
            // Collection part returns.
            return null;
        }

        /// <summary>
        /// Recursive method that parses part and retrieves value from recursed expression parts.
        /// </summary>
        /// <param name="part">IExpressionPart to be inspected.</param>
        /// <returns>Value, if found.</returns>
        public static IExpressionValue RetrieveValue(IExpressionPart part)
        {
            // Depth-first search for the first literal value in a tree, evaluating nothing on the
            // way. Object parts always give null, so references are never resolved. Example: an
            // Equality whose first part is an Object and whose second is the Value 5 returns 5,
            // because the Object yields null and the ?? falls through to the second part.
            IExpressionValue value = null;

            switch (part.GetType)
            {
                case ExpressionPartType.Collection:
                    foreach (var p in (part as IExpressionContainer).GetParts)
                    {
                        value = RetrieveValue(p);
                        if (value != null) break;
                    }
                    break;
                case ExpressionPartType.Block:
                    // The predicate is searched first, then the Then part, then the Else part, and
                    // the first non-null result wins.
                    value = RetrieveValue((part as IExpressionBlock).GetPredicate) ?? RetrieveValue((part as IExpressionBlock).GetThen) ?? RetrieveValue((part as IExpressionBlock).GetElse);
                    break;
                case ExpressionPartType.Method:
                    // Method, Function and Predicate parts all scan their children in order and
                    // stop at the first child that yields a value.
                    foreach (var p in (part as IExpressionMethod).GetParameters)
                    {
                        value = RetrieveValue(p);
                        if (value != null) break;
                    }
                    break;
                case ExpressionPartType.Function:
                    foreach (var p in (part as IExpressionFunction).GetParameters)
                    {
                        value = RetrieveValue(p);
                        if (value != null) break;
                    }
                    break;
                case ExpressionPartType.Predicate:
                    foreach (var p in (part as IExpressionPredicate).GetParts)
                    {
                        value = RetrieveValue(p);
                        if (value != null) break;
                    }
                    break;
                case ExpressionPartType.Equality:
                    value = RetrieveValue((part as IExpressionEquality).GetPart1) ?? RetrieveValue((part as IExpressionEquality).GetPart2);
                    break;
                case ExpressionPartType.Object:
                    value = null;
                    break;
                case ExpressionPartType.Value:
                    value = part as IExpressionValue;
                    break;
                default:
                    throw new Exception("Unrecognized expression part: " + part.GetType.ToString());
            }
            return value;
        }

        static IExpressionValue ExecuteBlock(IRootHelper context, IBaseHelper helper, IExpressionBlock block, bool triggered)
        {
            // The predicate's value goes through ConvertToBooleanSafe; only the chosen branch is
            // evaluated and its result is discarded, so a block always returns null.
            if (Conversion.ConvertToBooleanSafe(EvaluatePart(context, helper, block.GetPredicate, triggered).GetValue))
            {
                EvaluatePart(context, helper, block.GetThen, triggered);
            }
            else if (block.GetElse != null) // else stement is optional
            {
                EvaluatePart(context, helper, block.GetElse, triggered);
            }
            return null;
        }

        static IExpressionValue ExecuteMethod(IRootHelper context, IBaseHelper helper, IExpressionMethod method, bool triggered)
        {
            // Every method shares one parameter layout: parameter 0 is the subject object and is
            // not evaluated, parameter 1 is evaluated into the value to write, and an optional
            // parameter 2 is evaluated into a path string whose first character picks a mode and
            // whose remaining characters are parsed as an instance number.
            IExpressionObject subject = null;
            IExpressionValue setter = null;
            IExpressionValue path = null;

            switch (method.GetMethod)
            {
                // SetValue sends header writes to the context, global writes to the global's link
                // through SetValue with the context, toc writes to the page's SetProperty, and
                // keyword writes to every matched keyword. Only the keyword case returns a value:
                // a Bool that reports UpdateKeywords' result. Every other case returns null.
                case ExpressionMethods.SetValue: // Update the values of structure keywords

                    subject = method.GetParameters.First() as IExpressionObject;
                    setter = EvaluatePart(context, helper, method.GetParameters.ElementAt(1), triggered);
                    path = method.GetParameters.Count() > 2 ? EvaluatePart(context, helper, method.GetParameters.ElementAt(2), triggered) : null;

                    // A null setter stops the method before parameter 0's object type is
                    // inspected, so nothing is written and null is returned.
                    if (setter == null) return null;
                    switch (subject.GetObjectType)
                    {
                        // The null-conditional call skips the write when the context does not
                        // implement IBaseHelper.
                        case ExpressionObjectType.Header:
                            (context as IBaseHelper)?.SetProperty(subject.GetProperty, setter.GetValue, triggered);
                            break;
                        case ExpressionObjectType.Global:
                            var gl = NavigateGlobal(context, helper, subject);
                            // The write only happens when the global was found and already has a
                            // helper; otherwise nothing changes and null is returned.
                            if (gl != null && gl.Link != null)
                                gl.Link.SetValue(setter.GetValue, context);
                            break;
                        case ExpressionObjectType.Toc:
                            var page = NavigateToc(context, helper, subject);
                            if (page != null && page.Link != null)
                                page.Link.SetProperty(subject.GetProperty, setter.GetValue, triggered);
                            break;
                        case ExpressionObjectType.Keyword:
                            var success = true;
                            // Targets are all keywords matched by the subject's path and filter,
                            // including templates and static items, before the optional path
                            // narrows them.
                            var targets = NavigateKeywordExpression(context, helper, subject);
                            if (path != null)
                            {
                                var txt = (string)path.GetValue;
                                var dex = txt[0];
                                var inst = Conversion.ConvertToUShort(txt.Substring(1));
                                // Keeps non-static keywords whose first Object-typed value is an
                                // IValueLive whose content converts to the parsed instance number.
                                // Example: path "E3" gives inst 3, so only keywords whose first
                                // Object value is 3 remain. The Where is lazy and only runs when
                                // UpdateKeywords enumerates it.
                                targets = targets.Where(q => !q.Static && ((q as IStructureLive).Values.FirstOrDefault(x => x.Type == ValType.Object) is IValueLive && Conversion.ConvertToUShort(((q as IStructureLive).Values.FirstOrDefault(x => x.Type == ValType.Object) as IValueLive).Object) == (int?)inst));
                            }
                            // An empty target list still returns true, because UpdateKeywords
                            // starts with success set to true and only a failed or skipped write
                            // clears it.
                            success = UpdateKeywords(targets, subject, setter, triggered);
                            return ExpressionFactory.CreateValue(ValType.Bool, success);
                    }
                    break;
                // InsertKeyword updates keywords that already exist and creates them from a
                // template only when navigation finds none. In both routes the value is then
                // written through UpdateKeywords, and the method returns null whatever that call
                // reports.
                case ExpressionMethods.InsertKeyword:   // Insert or assign a keyword
                    subject = method.GetParameters.First() as IExpressionObject;
                    setter = EvaluatePart(context, helper, method.GetParameters.ElementAt(1), triggered);
                    path = method.GetParameters.Count() > 2 ? EvaluatePart(context, helper, method.GetParameters.ElementAt(2), triggered) : null;

                    if (setter == null) return null;
                    if (subject.GetObjectType == ExpressionObjectType.Keyword)
                    {
                        var targets = NavigateKeywordExpression(context, helper, subject);
                        // A non-empty result means the keyword already exists, so no copy is made
                        // and the optional path only narrows the existing matches.
                        if (targets != null && targets.Count() >= 1)
                        {
                            if (path != null)
                            {
                                var txt = (string)path.GetValue;
                                var dex = txt[0];
                                var inst = Conversion.ConvertToUShort(txt.Substring(1));

                                targets = targets.Where(q => !q.Static && ((q as IStructureLive).Values.FirstOrDefault(x => x.Type == ValType.Object) is IValueLive && Conversion.ConvertToUShort(((q as IStructureLive).Values.FirstOrDefault(x => x.Type == ValType.Object) as IValueLive).Object) == (int?)inst));
                            }
                        }
                        else
                        {
                            // Creation passes the subject's filter, so each new copy also has its
                            // filter value stamped by InsertKeywordExpression before the path is
                            // applied.
                            targets = InsertKeywordExpression(context, helper, subject.GetPath, subject.GetFilter);
                            // A null return means the start helper was neither a structure nor the
                            // header, and the method stops without writing.
                            if (targets == null) return null;
                            if (path != null)
                            {
                                // Assign keyword position in chain
                                // Example: +<template>&E0 -> insert new keyword at position 0
                                // Example: =<name>&E0
                                //      = -> update
                                //      <name> -> name identifier
                                //      &E0 -> position
                                var txt = (string)path.GetValue;
                                var dex = txt[0];
                                var inst = Conversion.ConvertToUShort(txt.Substring(1));
                                // Only an 'E' prefix writes the instance number into the new
                                // copies. With any other prefix the copies keep their template
                                // number, and the filter below keeps only those whose number
                                // already equals inst.
                                if (dex == 'E')
                                {
                                    foreach (IStructureLive v in targets)
                                    {
                                        var idVal = v.Values.FirstOrDefault(q => q.Type == ValType.Object) as IValueLive;
                                        if (idVal != null)
                                        {
                                            // The first Object-typed value holds the instance
                                            // number. Example: path "E0" stores 0 there, which the
                                            // following filter then matches.
                                            idVal.Object = inst;
                                        }
                                    }
                                }
                                // Filtering after the stamp drops copies that had no Object-typed
                                // value to receive the number, and also drops static copies.
                                targets = targets.Where(q => !q.Static && ((q as IStructureLive).Values.FirstOrDefault(x => x.Type == ValType.Object) is IValueLive && Conversion.ConvertToUShort(((q as IStructureLive).Values.FirstOrDefault(x => x.Type == ValType.Object) as IValueLive).Object) == (int?)inst));
                            }
                        }
                        // The Bool result of UpdateKeywords is not returned here; InsertKeyword
                        // falls through to the final null.
                        UpdateKeywords(targets, subject, setter, triggered);
                    }
                    else
                    {
                        // Only keyword subjects are handled; any other object type throws
                        // NotImplementedException.
                        throw new NotImplementedException();
                    }
                    break;
                // Assign always makes new copies from the template, without looking for existing
                // keywords and without passing the subject's filter. After an 'E' path stamps the
                // instance number it does not narrow the copies, so every copy receives the value.
                case ExpressionMethods.Assign:
                    subject = method.GetParameters.First() as IExpressionObject;
                    setter = EvaluatePart(context, helper, method.GetParameters.ElementAt(1), triggered);
                    path = method.GetParameters.Count() > 2 ? EvaluatePart(context, helper, method.GetParameters.ElementAt(2), triggered) : null;

                    if (setter == null) return null;
                    if (subject.GetObjectType == ExpressionObjectType.Keyword)
                    {
                        // Only the subject's path is passed, so the optional filter parameter
                        // stays null and no filter value is stamped into the copies.
                        var targets = InsertKeywordExpression(context, helper, subject.GetPath);

                        // Null arrives here when the start helper is neither a structure nor the
                        // header; nothing is written.
                        if (targets == null) return null;

                        if (path != null)
                        {
                            // Assign keyword position in chain
                            // Example: +<template>&E0 -> insert new keyword at position 0
                            // Example: =<name>&E0
                            //      = -> update
                            //      <name> -> name identifier
                            //      &E0 -> position
                            var txt = (string)path.GetValue;
                            var dex = txt[0];
                            var inst = Conversion.ConvertToUShort(txt.Substring(1));
                            if (dex == 'E')
                            {
                                foreach (IStructureLive v in targets)
                                {
                                    var idVal = v.Values.FirstOrDefault(q => q.Type == ValType.Object) as IValueLive;
                                    if (idVal != null)
                                    {
                                        idVal.Object = inst;
                                    }
                                }
                            }
                        }
                        UpdateKeywords(targets, subject, setter, triggered);
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    break;
                // Remove marks keywords rather than deleting them. It sets Keyword_IsRemoved to
                // true through each keyword's helper, and NavigateKeywords then leaves removed
                // keywords out of later lookups and out of further path descent.
                case ExpressionMethods.Remove:
                    subject = method.GetParameters.First() as IExpressionObject;
                    // The second parameter is optional. When it is absent, target stays null and
                    // every non-static match is removed.
                    var value = method.GetParameters.Count() > 1 ? EvaluatePart(context, helper, method.GetParameters.ElementAt(1), triggered) : null;

                    if (subject.GetObjectType == ExpressionObjectType.Keyword)
                    {
                        var pick = NavigateKeywordExpression(context, helper, subject);
                        ushort? target = null;
                        if (value != null)
                        {
                            var parse = ((string)value.GetValue);
                            var type = parse[0];
                            parse = parse.Substring(1);
                            // Example: "E2" sets target to 2 so only keywords numbered 2 are
                            // marked. A value with any other first character leaves target null,
                            // and then every non-static match is marked.
                            if (type == 'E') target = Conversion.ConvertToUShort(parse);
                        }
                        foreach (IStructureLive kw in pick.Where(q => !q.Static))
                        {
                            if (target != null)
                            {
                                var val = kw.Values.FirstOrDefault(q => q.Type == ValType.Object) as IValueLive;
                                if (val != null)
                                {
                                    var v = Conversion.ConvertToUShort(val.Object);
                                    // Keywords with no Object-typed value are skipped, and a null
                                    // number never equals a non-null target under lifted
                                    // comparison.
                                    if (v == target) kw.Link.SetProperty(ExpressionProperty.Keyword_IsRemoved, true, triggered);
                                }
                            }
                            else
                            {
                                kw.Link.SetProperty(ExpressionProperty.Keyword_IsRemoved, true, triggered);
                            }
                        }
                    }
                    else
                    {
                        throw new NotImplementedException();
                    }
                    break;
            }
            return null;
        }

        static bool UpdateKeywords(IEnumerable<IStructureItem> collection, IExpressionObject target, IExpressionValue setter, bool triggered)
        {
            // The value goes either to the keyword's own helper or, when the subject names an
            // input, to the value that GetValBy selects in that keyword. Failures do not stop the
            // loop. Example: for three keywords where the second has no Link, the first and third
            // are written and the result is false.
            var success = true;
            if (collection.Any())
            {
                foreach (var kw in collection)
                {
                    if (!(kw is IStructureLive live) || live.Link == null)
                    {
                        success = false;
                        continue;
                    }
                    // The && puts the write on the left, so the write is still attempted after an
                    // earlier failure.
                    if (target.GetInput == null)
                    {
                        // Each write is attempted even after an earlier one has failed; success
                        // records whether every write in the batch succeeded.
                        success = live.Link.SetProperty(target.GetProperty, setter.GetValue, triggered) && success;
                    }
                    else
                    {
                        // A keyword without the named input value counts as a failure and is
                        // skipped.
                        var inst = live.GetValBy(target.GetInput);
                        if (inst == null || inst.Link == null)
                        {
                            success = false;
                            continue;
                        }
                        success = inst.Link.SetProperty(target.GetProperty, setter.GetValue, triggered) && success;
                    }
                }
            }
            return success;
        }

        public static void BindGlobals(IRootHelper context, IEnumerable<IGlobalLive> globals, bool subscribe)
        {
            // Each global is bound in turn with the same subscribe flag.
            foreach (var global in globals)
            {
                BindGlobal(context, global, subscribe);
            }
        }
        public static void BindGlobal(IRootHelper context, IGlobalLive global, bool subscribe)
        {
            // A GlobalHelper is constructed only when the global has no Link; the new object is
            // not assigned here, and the subscription below reads global.Link.
            if (global.Link == null) new GlobalHelper(context, global);
            if (subscribe)
            {
                // Subscriptions are registered only when asked for, so a rebind can refresh
                // helpers without adding registrations.
                SubscribeExpression(context, global.Link, global.Expression);
            }
        }
        public static void EvalGlobals(IRootHelper context, IEnumerable<IGlobalLive> globals)
        {
            foreach (var global in globals)
            {
                // Each global's expression runs with its own Link as the helper and triggered set
                // to false, so globals must be bound before this call.
                EvaluateExpression(context, global.Link, global.Expression, false);
            }
        }

        public static void BindItems(IRootHelper context, ITocHelper parent, IEnumerable<ITocItem> items, bool subscribe)
        {
            // Template items are skipped, and every other item is cast to ITocLive by the foreach;
            // an item that does not implement it throws InvalidCastException.
            foreach (ITocLive item in items.Where(q => !q.Template))
            {
                BindItem(context, parent, item, subscribe);
            }
        }

        public static void BindItem(IRootHelper context, ITocHelper parent, ITocLive item, bool subscribe)
        {
            // Existing helpers are re-parented rather than recreated, so binding an item again
            // under another parent moves its helper and keeps its state.
            if (item.Link == null)
            {
                new TocHelper(parent, item, null);
            }
            else
            {
                item.Link.Parent = parent;
            }
            if (item.Children.Any())
            {
                // Children are bound recursively with this item's helper as their parent, depth
                // first.
                BindItems(context, item.Link, item.Children, subscribe);
            }
            if (subscribe)
            {
                // An item's own subscriptions are registered only after its whole subtree has been
                // bound.
                foreach (var expression in item.Expressions)
                {
                    SubscribeExpression(context, item.Link, expression);
                }
            }
        }
        public static void EvalItems(IRootHelper context, IEnumerable<ITocItem> items)
        {
            // Evaluation is depth first and parent first: an item's expressions run before its
            // children's, and templates and their subtrees are skipped.
            foreach (ITocLive item in items.Where(q => !q.Template))
            {
                foreach (var expr in item.Expressions)
                {
                    EvaluateExpression(context, item.Link, expr, false);
                }
                if (item.Children.Any()) EvalItems(context, item.Children.ToList());
            }
        }

        public static void BindStructures(IRootHelper context, IStructureHelper parent, IEnumerable<IStructureItem> keywords, bool subscribe)
        {
            // Static keywords are skipped at binding, and every other item is cast to
            // IStructureLive.
            foreach (IStructureLive keyword in keywords.Where(q => !q.Static))
            {
                BindStructure(context, parent, keyword, subscribe);
            }
        }
        public static void BindStructure(IRootHelper context, IStructureHelper parent, IStructureLive keyword, bool subscribe)
        {
            // As with toc items, a keyword that already has a helper is only re-parented.
            if (keyword.Link == null)
            {
                new StructureHelper(parent, keyword, null, null);
            }
            else
            {
                keyword.Link.Parent = parent;
            }
            // A template receives a helper and a parent but no value helpers, no bound children
            // and no subscriptions.
            if (keyword.Template) return;
            foreach (IValueLive value in keyword.Values)
            {
                // Value helpers are created only for values that lack one, so repeated binding
                // does not replace them.
                if (value.Link == null)
                {
                    new ValueHelper(keyword.Link, value, null);
                }
            }
            if (keyword.Children.Any())
            {
                BindStructures(context, keyword.Link, keyword.Children, subscribe);
            }
            if (subscribe)
            {
                foreach (var expression in keyword.Expressions)
                {
                    SubscribeExpression(context, keyword.Link, expression);
                }
            }
        }
        public static void EvalStructures(IRootHelper context, IEnumerable<IStructureItem> keywords)
        {
            // Evaluation filters out templates, while binding filters out static items; every item
            // that passes is cast to IStructureLive.
            foreach (IStructureLive keyword in keywords.Where(q => !q.Template))
            {
                foreach (var expr in keyword.Expressions)
                {
                    EvaluateExpression(context, keyword.Link, expr, false);
                }
                if (keyword.Children.Any()) EvalStructures(context, keyword.Children);
            }
        }

        public static void UnlinkStructures(IRootHelper context, IEnumerable<IStructureItem> keywords)
        {
            // Non-template keywords are unlinked from their toc links, parent before children.
            foreach (IStructureLive keyword in keywords.Where(q => !q.Template))
            {
                UnlinkStructure(context, keyword);
                if (keyword.Children.Any()) UnlinkStructures(context, keyword.Children);
            }
        }

        // Unlinks keyword from associated <Toc> templates.
        public static void UnlinkStructure(IRootHelper context, IStructureLive keyword)
        {
            // The links are copied to an array first, so removing each one does not alter the
            // sequence being iterated.
            foreach (var call in keyword.TocLinks.ToArray())
            {
                keyword.RemoveTocLink(call);
            }
        }

        static IExpressionValue EvalFunction(IRootHelper context, IBaseHelper helper, IExpressionFunction function, bool triggered)
        {
            // The result starts as a Null-typed value, and any function case that does not assign
            // a new value returns it unchanged.
            var value = ExpressionFactory.CreateValue(ValType.Null, null);

            List<IExpressionValue> final = new List<IExpressionValue>();
            // Parameters are flattened into one list. Object parameters go through EvalObjects, so
            // a keyword path can add zero, one or many values. Example: SUM over a path matching
            // three keywords sums three values.
            foreach (var param in function.GetParameters)
            {
                if (param.GetType == ExpressionPartType.Object)
                {
                    final.AddRange(EvalObjects(context, helper, param as IExpressionObject));
                }
                else
                {
                    final.Add(EvaluatePart(context, helper, param, triggered));
                }
            }
            // When the flattened list is empty, for example a single keyword path matching
            // nothing, the Null value is returned before any function runs.
            if (!final.Any()) return value;

            switch (function.GetFunction)
            {
                case ExpressionFunctions.NOT:
                    // A first value that is not Bool-typed is treated as true, so NOT returns
                    // false for it. Example: NOT of Integer 0 gives false.
                    var truth = true;
                    if (final.First().GetValueType == ValType.Bool)
                    {
                        truth = (bool)final.First().GetValue;
                    }
                    value = ExpressionFactory.CreateValue(ValType.Bool, !truth);
                    break;
                case ExpressionFunctions.NONULL:
                    // NONULL is true only when every flattened value has non-null content; a null
                    // entry in the list also counts as null.
                    var none = true;
                    foreach (var v in final)
                    {
                        if (v?.GetValue == null)
                        {
                            none = false;
                            break;
                        }
                    }
                    value = ExpressionFactory.CreateValue(ValType.Bool, none);
                    break;
                case ExpressionFunctions.CHECK:
                    // CHECK reads its raw parameters. Parameter 0 is navigated as a keyword path,
                    // and parameter 1 must be a literal Value string such as "E1". A non-template
                    // keyword numbered 1 counts as existing when it has no Bool-typed value or
                    // when its first Bool value is true. Example: number 1 with Bool false does
                    // not count.
                    var structures = NavigateKeywordExpression(context, helper, function.GetParameters.First() as IExpressionObject);
                    var exists = false;
                    var terms = (string)(function.GetParameters.ElementAt(1) as IExpressionValue).GetValue;
                    char dex = terms[0];
                    ushort? inst = Conversion.ConvertToUShort(terms.Substring(1));
                    foreach (IStructureLive live in structures.Where(q => !q.Template))
                    {
                        if (dex == 'E')
                        {
                            var val = Conversion.ConvertToUShort(live.Values.FirstOrDefault(q => q.Type == ValType.Object).Object);
                            if (val == inst)
                            {
                                var val2 = live.Values.FirstOrDefault(q => q.Type == ValType.Bool);
                                if (val2 == null || (val2.Object != null && val2.Object.Equals(true)))
                                {
                                    exists = true;
                                    break;
                                }
                            }
                        }
                    }
                    value = ExpressionFactory.CreateValue(ValType.Bool, exists);
                    break;
                case ExpressionFunctions.HAVELENGTH:
                    // Without a second parameter, HAVELENGTH is true when any flattened value is
                    // present and not Null-typed.
                    var count = final.Any(q => q != null && q.GetValueType != ValType.Null);
                    // With a second parameter the first test is dropped, and the result becomes an
                    // instance search like CHECK but with no Bool requirement. Example: "E4" is
                    // true when any non-template matched keyword is numbered 4.
                    if (function.GetParameters.Count() > 1 && function.GetParameters.ElementAt(1) != null)
                    {
                        count = false;
                        var structs = NavigateKeywordExpression(context, helper, function.GetParameters.First() as IExpressionObject);
                        var terms2 = (string)(function.GetParameters.ElementAt(1) as IExpressionValue).GetValue;
                        char dex2 = terms2[0];
                        ushort? inst2 = Conversion.ConvertToUShort(terms2.Substring(1));
                        foreach (IStructureLive live in structs.Where(q => !q.Template))
                        {
                            if (dex2 == 'E')
                            {
                                var val = Conversion.ConvertToUShort(live.Values.FirstOrDefault(q => q.Type == ValType.Object).Object);
                                if (val == inst2)
                                {
                                    count = true;
                                    break;
                                }
                            }
                        }
                    }
                    return ExpressionFactory.CreateValue(ValType.Bool, count);
                case ExpressionFunctions.LT:
                    var lt = false;
                    // LT only looks at a single value, and only Integer, Float and Monetary types
                    // can return true. A null conversion compares false under lifted operators, so
                    // a null number is neither below zero nor, in GE, zero or above.
                    if (final.Count == 1)
                    {
                        var toTest = final.First();
                        switch (toTest.GetValueType)
                        {
                            case ValType.Integer:
                                if (Conversion.ConvertToInteger(toTest.GetValue) < 0)
                                    lt = true;
                                break;
                            case ValType.Float:
                                if (Conversion.ConvertToFloat(toTest.GetValue) < 0)
                                    lt = true;
                                break;
                            case ValType.Monetary:
                                if (Conversion.ConvertToDecimal(toTest.GetValue) < 0)
                                    lt = true;
                                break;
                        }
                    }
                    return ExpressionFactory.CreateValue(ValType.Bool, lt);
                case ExpressionFunctions.GE:
                    var ge = false;
                    // GE mirrors LT. With several flattened values, or a non-numeric type, the
                    // result is false.
                    if (final.Count == 1)
                    {
                        var toTest = final.First();
                        switch (toTest.GetValueType)
                        {
                            case ValType.Integer:
                                if (Conversion.ConvertToInteger(toTest.GetValue) >= 0)
                                    ge = true;
                                break;
                            case ValType.Float:
                                if (Conversion.ConvertToFloat(toTest.GetValue) >= 0)
                                    ge = true;
                                break;
                            case ValType.Monetary:
                                if (Conversion.ConvertToDecimal(toTest.GetValue) >= 0)
                                    ge = true;
                                break;
                        }
                    }
                    return ExpressionFactory.CreateValue(ValType.Bool, ge);
                case ExpressionFunctions.SUM:
                    // SUM only produces a value when GetClosest picks Monetary; otherwise the
                    // initial Null value is returned. Nulls add as zero, but an all-null list
                    // gives Monetary null. Example: 5, null and 2.5 give 7.5; null and null give
                    // null.
                    if (GetClosest(final) == ValType.Monetary)
                    {
                        decimal? result = 0;
                        var onlyNull = true;
                        foreach (IExpressionValue val in final)
                        {
                            if (val.GetValue != null) onlyNull = false;
                            result += Conversion.ConvertToDecimal(val.GetValue) ?? 0;
                        }
                        if (onlyNull) value = ExpressionFactory.CreateValue(ValType.Monetary, null);
                        else value = ExpressionFactory.CreateValue(ValType.Monetary, result);
                    }
                    break;
                case ExpressionFunctions.ADD:
                    // ADD handles Integer, Float and Monetary by the closest type, and nulls add
                    // as zero. Unlike SUM, an all-null list gives zero, and other types return the
                    // initial Null value.
                    switch (GetClosest(final))
                    {
                        case ValType.Integer:
                            int? sint = 0;
                            foreach (IExpressionValue val in final)
                            {
                                sint += Conversion.ConvertToInteger(val.GetValue) ?? 0;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Integer, sint);
                            break;
                        case ValType.Float:
                            double? sfloat = 0;
                            foreach (IExpressionValue val in final)
                            {
                                sfloat += Conversion.ConvertToFloat(val.GetValue) ?? 0;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Float, sfloat);
                            break;
                        case ValType.Monetary:
                            decimal? smone = 0;
                            foreach (IExpressionValue val in final)
                            {
                                smone += Conversion.ConvertToDecimal(val.GetValue) ?? 0;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Monetary, smone);
                            break;
                    }
                    break;
                case ExpressionFunctions.SUBTRACT:
                    // SUBTRACT subtracts every later Monetary value from the first, with later
                    // nulls counting as zero. Example: 10, 3 and null give 7. A null first value
                    // stays null through nullable arithmetic, so the result is Monetary null
                    // either way.
                    if (GetClosest(final) == ValType.Monetary)
                    {
                        var onlyNull = final[0].GetValue == null;
                        decimal? result = Conversion.ConvertToDecimal(final.First().GetValue);
                        foreach (IExpressionValue val in final.Skip(1))
                        {
                            if (val.GetValue != null || final[0].GetValue != null)
                            {
                                onlyNull = false;
                                result -= Conversion.ConvertToDecimal(val.GetValue) ?? 0;
                            }
                        }
                        if (onlyNull) value = ExpressionFactory.CreateValue(ValType.Monetary, null);
                        else value = ExpressionFactory.CreateValue(ValType.Monetary, result);
                    }
                    break;
                case ExpressionFunctions.MINUS:
                    // MINUS subtracts every later value from the first in the closest numeric
                    // type. A null first value yields null. The Date case uses only the first two
                    // values and returns whole days of t1 minus t2, so a first date ten days after
                    // the second gives 10.
                    switch (GetClosest(final))
                    {
                        case ValType.Integer:
                            int? minint = Conversion.ConvertToInteger(final.First().GetValue);
                            foreach (IExpressionValue val in final.Skip(1))
                            {
                                minint -= Conversion.ConvertToInteger(val.GetValue) ?? 0;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Integer, minint);
                            break;
                        case ValType.Float:
                            double? minfloat = Conversion.ConvertToFloat(final.First().GetValue);
                            foreach (IExpressionValue val in final.Skip(1))
                            {
                                minfloat -= Conversion.ConvertToFloat(val.GetValue) ?? 0;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Float, minfloat);
                            break;
                        case ValType.Monetary:
                            decimal? minmone = Conversion.ConvertToDecimal(final.First().GetValue);
                            foreach (IExpressionValue val in final.Skip(1))
                            {
                                minmone -= Conversion.ConvertToDecimal(val.GetValue) ?? 0;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Monetary, minmone);
                            break;
                        case ValType.Date:
                            var t1 = Conversion.ConvertToDateNull(final.ElementAt(0).GetValue);
                            var t2 = Conversion.ConvertToDateNull(final.ElementAt(1).GetValue);
                            int? datemin = null;
                            if (t1 != null && t2 != null)
                            {
                                datemin = t1.Value.Subtract(t2.Value).Days;
                            }
                            value = ExpressionFactory.CreateValue(ValType.Integer, datemin);
                            break;
                    }
                    break;
                case ExpressionFunctions.TALLY:
                    // TALLY counts the flattened values, nulls included. Example: a path matching
                    // four keywords gives 4.
                    value = ExpressionFactory.CreateValue(ValType.Integer, final.Count());
                    break;
                case ExpressionFunctions.CONCATE:
                    // CONCATE appends the string form of each value in parameter order.
                    var concat = new StringBuilder();
                    foreach (IExpressionValue val in final)
                    {
                        concat.Append(Conversion.ConvertToString(val.GetValue));
                    }
                    value = ExpressionFactory.CreateValue(ValType.String, concat.ToString());
                    break;
                case ExpressionFunctions.TRUNCATE:
                    // Each later value's string is removed everywhere it occurs in the first,
                    // applied in order. Example: "a-b-c" with "-" gives "abc".
                    var truncated = Conversion.ConvertToString(final.First().GetValue);
                    foreach (IExpressionValue val in final.Skip(1))
                    {
                        truncated = truncated.Replace(Conversion.ConvertToString(val.GetValue), "");
                    }
                    value = ExpressionFactory.CreateValue(ValType.String, truncated);
                    break;
                case ExpressionFunctions.EQUALS:
                    // EQUALS compares only the first two flattened values with the IS operator.
                    var comparison = BooleanCompare(final.ElementAt(0), final.ElementAt(1), ExpressionOperator.IS);
                    value = ExpressionFactory.CreateValue(ValType.Bool, comparison);
                    break;
                case ExpressionFunctions.IF:
                    // IF returns the chosen flattened value object itself, not a new value built
                    // from it.
                    var evaluation = Conversion.ConvertToBoolean(final.First().GetValue);
                    if (evaluation)
                    {
                        value = final.ElementAt(1);
                    }
                    else
                    {
                        value = final.ElementAt(2);
                    }
                    break;
                case ExpressionFunctions.YEARS:
                    // YEARS compares calendar years only, so dates one day apart across a new year
                    // give 1. Conversion exceptions are swallowed and leave the dates null, and
                    // any null date gives an Integer null.
                    DateTime? date1 = null;
                    DateTime? date2 = null;
                    try
                    {
                        date1 = Conversion.ConvertToDateNull(final.ElementAt(0).GetValue);
                        date2 = Conversion.ConvertToDateNull(final.ElementAt(1).GetValue);
                    }
                    catch { }
                    int? yearsdif = null;
                    if (date1 != null && date2 != null)
                    {
                        yearsdif = date1.Value.Year - date2.Value.Year;
                    }
                    value = ExpressionFactory.CreateValue(ValType.Integer, yearsdif);
                    break;
                case ExpressionFunctions.SEARCH:
                    // SEARCH finds a toc page from parameter 0, builds a full custom identifier
                    // from the evaluated parameter 1, and counts that page's instances of it. A
                    // missing page gives 0.
                    var tgt = NavigateToc(context, helper, function.GetParameters.First() as IExpressionObject);
                    var flt = EvaluatePart(context, helper, function.GetParameters.ElementAt(1), triggered);
                    var locator = IDT.FromSingle(IdentifierType.Full, PartType.Custom, PartKey.Value, flt.GetValue);
                    value = ExpressionFactory.CreateValue(ValType.Integer, (tgt != null ? tgt.Link.InstancesOf(locator) : (short?)0));
                    break;
                case ExpressionFunctions.SEARCHSTRUCTURE:
                    // SEARCHSTRUCTURE returns the input value of the first non-template keyword
                    // whose number matches parameter 1, as a new value with the same type and
                    // content. A missing input gives a Null value, and no match falls through to
                    // the initial Null value.
                    var items = NavigateKeywordExpression(context, helper, function.GetParameters.First() as IExpressionObject);
                    var terms3 = (string)(function.GetParameters.ElementAt(1) as IExpressionValue).GetValue;
                    char dex3 = terms3[0];
                    ushort? inst3 = Conversion.ConvertToUShort(terms3.Substring(1));
                    var inputObj = function.GetParameters.First() as IExpressionObject;

                    foreach (IStructureLive live in items.Where(q => !q.Template))
                    {
                        if (dex3 == 'E')
                        {
                            var val = Conversion.ConvertToUShort(live.Values.FirstOrDefault(q => q.Type == ValType.Object).Object);
                            if (val == inst3)
                            {
                                var input = inputObj.GetInput != null ? live.GetValBy(inputObj.GetInput) : null;
                                if (input == null)
                                {
                                    return ExpressionFactory.CreateValue(ValType.Null, null);
                                }
                                return ExpressionFactory.CreateValue(input.Type, input.Object);
                            }
                        }
                    }
                    break;
                case ExpressionFunctions.MINIMUM:
                    // MINIMUM negates a single numeric value. A null content returns a C# null
                    // rather than a Null-typed value, and other types or counts keep the initial
                    // Null value.
                    if (final.Count == 1)
                    {
                        var toTest = final.First();
                        var vt = toTest.GetValueType;
                        if (toTest.GetValue == null) value = null;
                        else
                        {
                            switch (vt)
                            {
                                case ValType.Integer:
                                    value = ExpressionFactory.CreateValue(ValType.Integer, -1 * Conversion.ConvertToInteger(toTest.GetValue));
                                    break;
                                case ValType.Float:
                                    value = ExpressionFactory.CreateValue(ValType.Float, -1 * Conversion.ConvertToFloat(toTest.GetValue));
                                    break;
                                case ValType.Monetary:
                                    value = ExpressionFactory.CreateValue(ValType.Monetary, -1 * Conversion.ConvertToDecimal(toTest.GetValue));
                                    break;
                            }
                        }
                    }
                    break;
                case ExpressionFunctions.NEGATIVE:
                    // NEGATIVE only acts on one Monetary value; a null Monetary stays Monetary
                    // null.
                    if (final.Count == 1)
                    {
                        var toTest = final.First();
                        if (toTest.GetValueType == ValType.Monetary)
                        {
                            if (toTest.GetValue == null) value = ExpressionFactory.CreateValue(ValType.Monetary, null);
                            else value = ExpressionFactory.CreateValue(ValType.Monetary, -1 * Conversion.ConvertToDecimal(toTest.GetValue));
                        }
                    }
                    break;
                case ExpressionFunctions.OR:
                    // OR is true when the first value equals any later value under IS. Example: OR
                    // of 2 with 1, 2 and 3 gives true at the second comparison.
                    var first = final.First();
                    value = ExpressionFactory.CreateValue(ValType.Bool, false);
                    foreach (var next in final.Skip(1))
                    {
                        if (BooleanCompare(first, next, ExpressionOperator.IS))
                        {
                            value = ExpressionFactory.CreateValue(ValType.Bool, true);
                            break;
                        }
                    }
                    break;
            }
            // Cases that return early are HAVELENGTH, LT, GE and a matching SEARCHSTRUCTURE; every
            // other case reaches this return.
            return value;
        }

        public static IExpressionValue EvalObject(IRootHelper context, IBaseHelper helper, IExpressionObject obj)
        {
            // For keyword objects only the first collected value counts, or a Null value when none
            // is collected. Object types not listed give a C# null.
            switch (obj.GetObjectType)
            {
                case ExpressionObjectType.Keyword:
                    var values = GetKeywordProperties(context, helper, obj);
                    if (values.Any())
                    {
                        return values.First();
                    }
                    return ExpressionFactory.CreateValue(ValType.Null, null);

                case ExpressionObjectType.Global:
                    return GetGlobalValue(context, helper, obj);
                case ExpressionObjectType.Toc:
                    return GetTocProperty(context, helper, obj);
            }
            return null;
        }
        public static IEnumerable<IExpressionValue> EvalObjects(IRootHelper context, IBaseHelper helper, IExpressionObject obj)
        {
            // Unlike EvalObject, every matched keyword contributes a value, which is what lets
            // function parameters fan out over many keywords.
            switch (obj.GetObjectType)
            {
                case ExpressionObjectType.Keyword:
                    return GetKeywordProperties(context, helper, obj);
                case ExpressionObjectType.Global:
                    return new IExpressionValue[] { GetGlobalValue(context, helper, obj) };
                case ExpressionObjectType.Toc:
                    return new IExpressionValue[] { GetTocProperty(context, helper, obj) };
            }
            return Enumerable.Empty<IExpressionValue>();
        }
        static ValType GetClosest(IEnumerable<IExpressionValue> objects)
        {
            // The first value's type wins unless it is Null, and then the second value's type is
            // used. If that is still Null, the type is inferred from the first value's content.
            // Example: Null then Monetary 5 gives Monetary. The list must not be empty, which
            // EvalFunction checks beforehand.
            var valType = objects.First().GetValueType;
            if (valType == ValType.Null && objects.Count() > 1)
            {
                valType = objects.ElementAt(1).GetValueType;
            }

            if (valType == ValType.Null)
            {
                valType = Conversion.ClosestMatchedType(objects.First().GetValue);
            }
            return valType;
        }

        #endregion

        // --------------------------------------------------------------------
        // Retrieve Objects
        // --------------------------------------------------------------------

        #region Shared Methods

        /// <summary>
        /// Navigates identifier to retrieve global from structures.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="exp">ArguGlobalObject of return type.</param>
        /// <returns>Targeted global object.</returns>
        static IGlobalLive NavigateGlobal(IRootHelper context, IBaseHelper helper, IExpressionObject exp)
        {
            // Resolves the global from the object's path alone.
            return NavigateGlobal(context, helper, exp.GetPath);
        }

        /// <summary>
        /// Navigates identifier to retrieve global from structures.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="path">IdentifierPath of return type.</param>
        /// <returns>Targeted global object.</returns>
        public static IGlobalLive NavigateGlobal(IRootHelper context, IBaseHelper helper, IdentifierPath path)
        {
            // With no path, a global helper refers to its own global. Otherwise only the first
            // path element is used, printed as its value part, to look the global up by name in
            // the context.
            if (path == null && helper != null && helper.Type == HelperType.Global)
            {
                return (helper as IGlobalHelper).Link;
            }
            if (path.GetPath.Any())
            {
                if (context == null) return null;
                return context.GetGlobal(IDT.PrintVal(path.GetPath.First(), PartKey.Value));
            }
            return null;
        }

        #endregion

        #region Table of Contents

        /// <summary>
        /// Navigates identifier to retrieve Table of Contents templates and instances
        /// from structures.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="exp">IExpressionObject of return type.</param>
        /// <returns>Targeted toc object.</returns>
        static ITocLive NavigateToc(IRootHelper context, IBaseHelper helper, IExpressionObject exp)
        {
            // Resolves the toc item from the object's path alone.
            return NavigateToc(context, helper, exp.GetPath);
        }

        /// <summary>
        /// Navigates identifier to retrieve Table of Contents templates and instances
        /// from structures.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="path">IdentifierPath of return type.</param>
        /// <returns>Targeted toc object.</returns>
        public static ITocLive NavigateToc(IRootHelper context, IBaseHelper helper, IdentifierPath path)
        {
            // With no path, a toc helper refers to its own item and a structure helper to the item
            // of the toc page containing it.
            if (path == null)
            {
                if (helper != null && helper.Type == HelperType.Toc) return (helper as ITocHelper).Item;
                if (helper != null && helper.Type == HelperType.Structure) return (helper as IStructureHelper).GetTocPage()?.Item;
            }
            // The starting helper follows the helper type: a header helper is used as itself, a
            // global starts at the context, and structures and fields start at their toc page.
            var starting = helper as ITocHelper;
            switch (helper?.Type)
            {
                case HelperType.Header:
                    starting = helper as IRootHelper;
                    break;
                case HelperType.Global:
                    starting = context;
                    break;
                case HelperType.Toc:
                    starting = helper as ITocHelper;
                    break;
                case HelperType.Structure:
                case HelperType.Field:
                    starting = (helper as IStructureHelper)?.GetTocPage();
                    break;
            }

            // Root restarts at the context and the Above starts climb one or two parents from the
            // helper-based start; any other start keeps it.
            switch (path.Start)
            {
                case ExpressionStart.Root:
                    starting = context;
                    break;
                case ExpressionStart.Above:
                    starting = starting.Parent as ITocHelper;
                    break;
                case ExpressionStart.AboveAbove:
                    starting = starting.Parent.Parent as ITocHelper;
                    break;
            }

            ITocLive returner = null;
            var currentHelper = starting;
            // Each key is looked up among the current helper's items, and a match moves the search
            // into that item's helper. A miss keeps the same level and sets the result to null, so
            // only the last key's lookup decides the return. A null key returns the starting item.
            foreach (var key in path.GetPath)
            {
                if (key == null) return starting != null ? starting.Item : null;

                returner = currentHelper?.FindItem(q => IDT.Compare(q.ID, key)) as ITocLive;
                if (returner != null)
                    currentHelper = returner.Link;
            }
            return returner;
        }

        #endregion

        #region Structures

        /// <summary>
        /// Navigates identifier to retrieve structure templates and instances
        /// from structures.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="exp">IExpressionObject of return type.</param>
        /// <param name="getTemplate">Gets only templates when true.</param>
        /// <returns>Targeted structure objects.</returns>
        static IEnumerable<IStructureItem> NavigateKeywordExpression(IRootHelper context, IBaseHelper helper, IExpressionObject exp, bool getTemplate = false)
        {
            // The object's filter is forwarded so that a keyword path can be narrowed by a value.
            return NavigateKeywords(context, helper, exp.GetPath, exp.GetFilter, getTemplate);
        }

        /// <summary>
        /// Navigates identifier to retrieve structure templates and instances
        /// from structures.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="path">IdentifierPath of return type.</param>
        /// <param name="getTemplate">Gets only templates when true.</param>
        /// <returns>Targeted structure objects.</returns>
        public static IEnumerable<IStructureItem> NavigateKeywords(IRootHelper context, IBaseHelper helper, IdentifierPath path, Identifier filter = null, bool getTemplate = false)
        {
            // Inside a toc helper, the item's instance number seeds the instance search. It
            // applies to the first key only, unless a key carries its own instance, and is reset
            // after each key.
            short? searchInst = null;
            var hold = helper as ITocHelper;
            if (hold?.Item != null && hold.Item.ID?.Instance != null)
            {
                searchInst = hold.Item.ID.Instance;
            }

            // With no path, a structure helper refers only to its own keyword.
            if (path == null && helper != null && helper.Type == HelperType.Structure)
            {
                return new IStructureItem[] { (helper as IStructureHelper).Link };
            }

            // The start defaults to the helper as a structure helper. Current uses the helper as
            // it is, Root uses the context, and Above climbs one or two parents.
            IBaseHelper starting = helper as IStructureHelper;
            switch (path.Start)
            {
                case ExpressionStart.Current:
                    starting = helper;
                    break;
                case ExpressionStart.Root:
                    starting = context;
                    break;
                case ExpressionStart.Above:
                    starting = helper.Parent as IStructureHelper;
                    break;
                case ExpressionStart.AboveAbove:
                    starting = helper.Parent.Parent as IStructureHelper;
                    break;
            }

            List<IBaseHelper> sourceHelpers = new List<IBaseHelper>();
            List<IStructureItem> returner = new List<IStructureItem>();
            sourceHelpers.Add(starting);

            // Each key is searched in every current source helper, and the live, non-removed
            // matches with helpers become the sources for the next key. Results fan out this way.
            // Example: two first-level matches with three matching children each give six results.
            foreach (var key in path.GetPath)
            {
                if (key == null)
                {
                    // A null key ends navigation with the starting helper's own keyword.
                    return new IStructureItem[] { (starting as IStructureHelper)?.Link };
                }
                if (key.Instance != null) searchInst = key.Instance;
                returner.Clear();
                foreach (var h in sourceHelpers.Where(q => q != null))
                {
                    if (searchInst != null)
                    {
                        returner.AddRange(h.FindKeywords(q => IDT.CompareInstance(q.ID, key, (short)searchInst)));
                    }
                    else
                    {
                        returner.AddRange(h.FindKeywords(q => IDT.CompareParts(q.ID, key)));
                    }
                }
                searchInst = null;
                sourceHelpers.Clear();
                foreach (var live in returner.Where(q => !q.Static).Cast<IStructureLive>())
                {
                    if (live.Link != null && !live.IsRemoved)
                        sourceHelpers.Add(live.Link);
                }
            }
            // Static items are always kept, and live items only when they are not marked removed;
            // the query is lazy.
            var collected = returner.Where(q => (q.Static || !(q as IStructureLive).IsRemoved));

            // Apply keyword filter
            if (filter != null && returner.Count > 0)
            {
                // The filter applies only when something was found. A filter without parts empties
                // the result. Otherwise a keyword is kept when its filter value matches one of the
                // filter's Value strings, and templates are also kept when templates are
                // requested.
                if (filter.GetParts.Any())
                {
                    var values = filter.GetParts.Where(q => q.Key == PartKey.Value).Select(q => (string)q.Val).ToArray();
                    if (getTemplate)
                    {
                        collected = collected.Where(q => q.Template || DataUtility.MatchesValues((q as IStructureLive)?.GetValBy(filter), values));
                    }
                    else
                    {
                        collected = collected.Where(q => DataUtility.MatchesValues((q as IStructureLive)?.GetValBy(filter), values));
                    }
                }
                else
                {
                    collected = Enumerable.Empty<IStructureItem>();
                }
            }

            return collected;
        }

        /// <summary>
        /// Navigates identifier to retrieve structure templates and creates new instances
        /// from structures on-the-fly.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Current helper for subject of expressions.</param>
        /// <param name="path">IExpressionObject of return type.</param>
        /// <param name="filter">Value identifier to set instances to.</param>
        /// <returns>Created structure objects.</returns>
        private static IEnumerable<IStructureLive> InsertKeywordExpression(IRootHelper context, IBaseHelper helper, IdentifierPath path, Identifier filter = null)
        {
            // Copies are made under parent keywords. With more than one path element, every
            // element but the last is navigated to find the parents, and only live items with
            // helpers are kept.
            var parents = new List<IStructureHelper>();
            if (path.GetPath.Count() > 1)
            {
                // Locate parent template first
                var builder = new IdentPathBuilder(path.Start);
                foreach (var id in path.GetPath.Take(path.GetPath.Count() - 1))
                {
                    builder.Append(id);
                }

                foreach (IStructureLive k in NavigateKeywords(context, helper, builder.Complete()).Where(q => !q.Static))
                {
                    if (k.Link == null) continue;
                    parents.Add(k.Link);
                }
            }
            else
            {
                // Start on current location
                IBaseHelper start = helper as IStructureHelper;
                // A single-element path picks its start the same way as NavigateKeywords. Null is
                // returned unless that start is a structure or the header.
                switch (path.Start)
                {
                    case ExpressionStart.Current:
                        start = helper;
                        break;
                    case ExpressionStart.Root:
                        start = context;
                        break;
                    case ExpressionStart.Above:
                        start = helper.Parent as IStructureHelper;
                        break;
                    case ExpressionStart.AboveAbove:
                        start = helper.Parent.Parent as IStructureHelper;
                        break;
                }
                if (start.Type != HelperType.Structure && start.Type != HelperType.Header) return null;
                parents.Add(start as IStructureHelper);
            }
            // The last path element names the template to copy under each parent.
            var lastID = path.GetPath.Last();

            // Create copies of templates
            List<IStructureLive> returner = new List<IStructureLive>();
            foreach (var p in parents)
            {
                // Each parent contributes at most one copy, taken from its first keyword that
                // matches as a template; parents without such a template add nothing.
                var copyLive = p.FindKeyword(q => IDT.CompareTemplate(q.ID, lastID, true)) as IStructureLive;
                if (copyLive != null) returner.Add(p.DuplicateKeyword(copyLive, null));
            }

            // Apply filter to set instance number
            if (filter != null && filter.GetParts.Any())
            {
                var values = filter.GetParts.Where(q => q.Key == PartKey.Value).Select(q => (string)q.Val).ToArray();
                var counter = 0;
                foreach (var live in returner)
                {
                    // The filter values are assigned to the copies in order, and the last value
                    // repeats. Example: values "a" and "b" over three copies give a, b, b.
                    var val = values.ElementAtOrDefault(counter) ?? values[values.Length - 1];
                    var setter = live.GetValBy(filter);
                    if (setter != null) setter.Object = val;
                    counter++;
                }
            }
            return returner;
        }
        
        #endregion

        // -------------------------------------------------------------------
        // Evaluate Comparison Between Objects
        // -------------------------------------------------------------------

        #region Object Evaluation

        /// <summary>
        /// Gets value from a global object.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper containing the global helper.</param>
        /// <param name="exp">IExpressionObject with object identification.</param>
        /// <returns>IExpressionValue containing resolved value.</returns>
        static IExpressionValue GetGlobalValue(IRootHelper context, IBaseHelper helper, IExpressionObject exp)
        {
            // An unresolved global yields a Null value; a resolved one returns its helper's
            // current value.
            var global = NavigateGlobal(context, helper, exp);
            if (global == null)
            {
                return ExpressionFactory.CreateValue(ValType.Null, null);
            }
            return global.Link.GetValue();
        }

        /// <summary>
        /// Gets value from a toc object.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper containing the toc helper.</param>
        /// <param name="exp">IExpressionObject with object identification.</param>
        /// <returns>IExpressionValue containing resolved value.</returns>
        static IExpressionValue GetTocProperty(IRootHelper context, IBaseHelper helper, IExpressionObject exp)
        {
            // An unresolved toc item yields a Null value; otherwise the requested property is read
            // through the item's helper.
            var toc = NavigateToc(context, helper, exp);
            if (toc == null)
            {
                return ExpressionFactory.CreateValue(ValType.Null, null);
            }
            return toc.Link.GetProperty(exp.GetProperty);
        }

        /// <summary>
        /// Gets values from keyword objects based on Identifier path.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper containing the keyword helpers.</param>
        /// <param name="exp">IExpressionObject with object identification.</param>
        /// <returns>Enumerable of IExpressionValues containing resolved values.</returns>
        static IEnumerable<IExpressionValue> GetKeywordProperties(IRootHelper context, IBaseHelper helper, IExpressionObject exp)
        {
            // Templates are skipped. With an input, a keyword lacking that value contributes
            // nothing, so the list can be shorter than the number of matches.
            var returner = new List<IExpressionValue>();
            var keywords = NavigateKeywordExpression(context, helper, exp);
            if (keywords.Any())
            {
                foreach (var keyword in keywords.Where(q => !q.Template).Cast<IStructureLive>())
                {
                    if (exp.GetInput == null)
                    {
                        returner.Add(keyword.Link.GetProperty(exp.GetProperty));
                    }
                    else
                    {
                        var value = keyword.GetValBy(exp.GetInput);
                        if (value != null)
                        {
                            returner.Add(value.Link.GetProperty(exp.GetProperty));
                        }
                    }
                }
            }
            return returner;
        }

        /// <summary>
        /// Evaluates predicate for a boolean return value.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper containing the expression.</param>
        /// <param name="predicate">IExpressionPredicate expression.</param>
        /// <returns>IExpressionValue containing Bool value.</returns>
        static IExpressionValue EvalPredicate(IRootHelper context, IBaseHelper helper, IExpressionPredicate predicate, bool triggered)
        {
            // The parts combine strictly left to right with no precedence, and delimiter i joins
            // the result so far with part i + 1. Example: A OR B AND C is (A OR B) AND C. The &&
            // and || short-circuit, so a part after an already decided result is never evaluated.
            bool total = Conversion.ConvertToBooleanSafe(EvaluatePart(context, helper, predicate.GetParts.First(), triggered).GetValue);
            var index = 0;
            foreach (var part in predicate.GetParts.Skip(1))
            {
                var delineator = predicate.GetDelimiters.ElementAt(index++);
                switch (delineator)
                {
                    case ExpressionDelimiter.AND:
                        total = total && Conversion.ConvertToBooleanSafe(EvaluatePart(context, helper, part, triggered).GetValue);
                        break;
                    case ExpressionDelimiter.OR:
                        total = total || Conversion.ConvertToBooleanSafe(EvaluatePart(context, helper, part, triggered).GetValue);
                        break;
                }
            }
            return ExpressionFactory.CreateValue(ValType.Bool, total);
        }

        /// <summary>
        /// Evaluates equality expression for a boolean return value.
        /// </summary>
        /// <param name="context">Root context.</param>
        /// <param name="helper">Helper containing the expression.</param>
        /// <param name="equality">IExpressionEquality for comparison</param>
        static IExpressionValue EvalEquality(IRootHelper context, IBaseHelper helper, IExpressionEquality equality, bool triggered)
        {
            // The left part is always evaluated. The right part is evaluated only for the
            // comparison operators, never for the EMPTY shorthand.
            IExpressionValue left = EvaluatePart(context, helper, equality.GetPart1, triggered);
            IExpressionValue right = null;

            // Shorthand for empty predicates
            if (equality.Operation == ExpressionOperator.EMPTY)
            {
                var result = false;
                // Under EMPTY a Bool left side with null content is false and a non-null Bool is
                // used as is; any other type goes through ConvertToBoolean.
                if (left.GetValueType == ValType.Bool)
                {
                    if (left.GetValue == null)
                        result = false;
                    else
                        result = (bool)left.GetValue;
                }
                else
                {
                    result = Conversion.ConvertToBoolean(left.GetValue);
                }
                return ExpressionFactory.CreateValue(ValType.Bool, result);
            }
            else
            {
                right = EvaluatePart(context, helper, equality.GetPart2, triggered);
                // Every other operator compares both evaluated sides through BooleanCompare.
                return ExpressionFactory.CreateValue(ValType.Bool, BooleanCompare(left, right, equality.Operation));
            }
        }

        /// <summary>
        /// Tests objects for boolean value based on comparison operator.
        /// </summary>
        /// <param name="obj1">First value.</param>
        /// <param name="obj2">Second value.</param>
        /// <param name="opr">Comparison operator.</param>
        /// <returns>Boolean result of comparison</returns>
        static bool BooleanCompare(IExpressionValue obj1, IExpressionValue obj2, ExpressionOperator opr)
        {
            // A missing side compares false. The comparison type comes from the first value, then
            // the second, then each value's content in turn, and String is the last fallback.
            if (obj1 == null || obj2 == null) return false;
            ValType type = obj1.GetValueType;
            if (type == ValType.Null)
            {
                type = obj2.GetValueType;
                if (type == ValType.Null)
                {
                    type = Conversion.ClosestMatchedType(obj1.GetValue);
                }
                if (type == ValType.Null)
                {
                    type = Conversion.ClosestMatchedType(obj2.GetValue);
                }
                if (type == ValType.Null)
                {
                    type = ValType.String;
                }
            }
            switch (type)
            {
                // String and Bool support only IS and ISNOT. Any other operator breaks out to the
                // final false, and a conversion exception also gives false.
                case ValType.String:
                    try
                    {
                        string o1 = Conversion.ConvertToString(obj1.GetValue);
                        string o2 = Conversion.ConvertToString(obj2.GetValue);
                        switch (opr)
                        {
                            case ExpressionOperator.IS: return o1 == o2;
                            case ExpressionOperator.ISNOT: return o1 != o2;
                        }
                    }
                    catch { return false; }
                    break;

                case ValType.Bool:
                    try
                    {
                        bool o1 = Conversion.ConvertToBoolean(obj1.GetValue);
                        bool o2 = Conversion.ConvertToBoolean(obj2.GetValue);
                        switch (opr)
                        {
                            case ExpressionOperator.IS: return o1 == o2;
                            case ExpressionOperator.ISNOT: return o1 != o2;
                        }
                    }
                    catch { return false; }
                    break;

                // Numeric and date types support all six operators. Nullable numbers compare with
                // lifted semantics: null IS null is true, while 3 GT null is false.
                case ValType.Monetary:
                    try
                    {
                        decimal? d1 = Conversion.ConvertToDecimal(obj1.GetValue);
                        decimal? d2 = Conversion.ConvertToDecimal(obj2.GetValue);
                        switch (opr)
                        {
                            case ExpressionOperator.IS: return d1 == d2;
                            case ExpressionOperator.ISNOT: return d1 != d2;
                            case ExpressionOperator.GT: return d1 > d2;
                            case ExpressionOperator.GTE: return d1 >= d2;
                            case ExpressionOperator.LT: return d1 < d2;
                            case ExpressionOperator.LTE: return d1 <= d2;
                        }
                    }
                    catch { return false; }
                    break;

                case ValType.Date:
                    try
                    {
                        DateTime d1 = Conversion.ConvertToDate(obj1.GetValue);
                        DateTime d2 = Conversion.ConvertToDate(obj2.GetValue);
                        switch (opr)
                        {
                            case ExpressionOperator.IS: return d1 == d2;
                            case ExpressionOperator.ISNOT: return d1 != d2;
                            case ExpressionOperator.GT: return d1 > d2;
                            case ExpressionOperator.GTE: return d1 >= d2;
                            case ExpressionOperator.LT: return d1 < d2;
                            case ExpressionOperator.LTE: return d1 <= d2;
                        }
                    }
                    catch { return false; }
                    break;

                case ValType.Float:
                    try
                    {
                        double? d1 = Conversion.ConvertToFloat(obj1.GetValue);
                        double? d2 = Conversion.ConvertToFloat(obj2.GetValue);
                        switch (opr)
                        {
                            case ExpressionOperator.IS: return d1 == d2;
                            case ExpressionOperator.ISNOT: return d1 != d2;
                            case ExpressionOperator.GT: return d1 > d2;
                            case ExpressionOperator.GTE: return d1 >= d2;
                            case ExpressionOperator.LT: return d1 < d2;
                            case ExpressionOperator.LTE: return d1 <= d2;
                        }
                    }
                    catch { return false; }
                    break;

                case ValType.Integer:
                    try
                    {
                        long? l1 = Conversion.ConvertToInteger(obj1.GetValue);
                        long? l2 = Conversion.ConvertToInteger(obj2.GetValue);
                        switch (opr)
                        {
                            case ExpressionOperator.IS: return l1 == l2;
                            case ExpressionOperator.ISNOT: return l1 != l2;
                            case ExpressionOperator.GT: return l1 > l2;
                            case ExpressionOperator.GTE: return l1 >= l2;
                            case ExpressionOperator.LT: return l1 < l2;
                            case ExpressionOperator.LTE: return l1 <= l2;
                        }
                    }
                    catch { return false; }
                    break;

                case ValType.Object:
                    try
                    {
                        ushort? u1 = Conversion.ConvertToUShort(obj1.GetValue);
                        ushort? u2 = Conversion.ConvertToUShort(obj2.GetValue);
                        switch (opr)
                        {
                            // Both numbers are widened to int? before comparing.
                            case ExpressionOperator.IS: return (int?)u1 == (int?)u2;
                            case ExpressionOperator.ISNOT: return (int?)u1 != (int?)u2;
                            case ExpressionOperator.GT: return (int?)u1 > (int?)u2;
                            case ExpressionOperator.GTE: return (int?)u1 >= (int?)u2;
                            case ExpressionOperator.LT: return (int?)u1 < (int?)u2;
                            case ExpressionOperator.LTE: return (int?)u1 <= (int?)u2;
                        }
                    }
                    catch { return false; }
                    break;
            }
            return false;
        }
        #endregion

        // -------------------------------------------------------------------
        // Change Listener Registration
        // -------------------------------------------------------------------

        #region Change Listeners

        /// <summary>
        /// Registers item as a object expression subscriber, adding the helper
        /// to the collective element of the subscribers event property if registering.
        /// Unregistering removes the helper from the subscribers event property.
        /// </summary>
        /// <param name="helper">Helper that owns the expression.</param>
        /// <param name="expression">Expression with object element.</param>
        ///<remarks>Cannot be registered using EventHandler as event handlers will not update the helpers.</remarks>
        public static void SubscribeExpression(IRootHelper context, IBaseHelper helper, IExpression expression)
        {
            // A null expression registers nothing.
            if (expression == null) return;
            SubscribePart(context, helper, expression, expression.GetPart);
        }

        public static void SubscribePart(IRootHelper context, IBaseHelper helper, IExpression expression, IExpressionPart part)
        {
            // Expressions with Subscribe off register nothing at any depth.
            if (part == null || !expression.Subscribe) return;
            switch (part.GetType)
            {
                case ExpressionPartType.Collection:
                    foreach (var p in (part as IExpressionContainer).GetParts)
                    {
                        SubscribePart(context, helper, expression, p);
                    }
                    break;
                case ExpressionPartType.Block:
                    SubscribePart(context, helper, expression, (part as IExpressionBlock).GetPredicate);
                    SubscribePart(context, helper, expression, (part as IExpressionBlock).GetThen);
                    SubscribePart(context, helper, expression, (part as IExpressionBlock).GetElse);
                    break;
                case ExpressionPartType.Method:
                    // A method's first parameter is the object it writes, so it is skipped; only
                    // the value and path parameters are read and subscribed.
                    foreach (var p in (part as IExpressionMethod).GetParameters.Skip(1))
                    {
                        SubscribePart(context, helper, expression, p);
                    }
                    break;
                case ExpressionPartType.Function:
                    foreach (var p in (part as IExpressionFunction).GetParameters)
                    {
                        SubscribePart(context, helper, expression, p);
                    }
                    break;
                case ExpressionPartType.Predicate:
                    foreach (var p in (part as IExpressionPredicate).GetParts)
                    {
                        SubscribePart(context, helper, expression, p);
                    }
                    break;
                case ExpressionPartType.Equality:
                    SubscribePart(context, helper, expression, (part as IExpressionEquality).GetPart1);
                    SubscribePart(context, helper, expression, (part as IExpressionEquality).GetPart2);
                    break;
                case ExpressionPartType.Object:
                    // Object parts are the leaves that actually register subscriptions.
                    SubsribeObject(context, helper, expression, part as IExpressionObject);
                    break;
            }
        }

        /// <summary>
        /// Unregisters item as a object expression subscriber.
        /// </summary>
        /// <param name="helper">Helper that owns the expression.</param>
        /// <param name="expression">Expression with object element.</param>
        ///<remarks>Cannot be registered using EventHandler as event handlers will not update the helpers.</remarks>
        public static void UnsubscribeExpression(IRootHelper context, IBaseHelper helper, IExpression expression)
        {
            if (expression == null) return;
            UnsubscribePart(context, helper, expression.GetPart);
        }

        public static void UnsubscribePart(IRootHelper context, IBaseHelper helper, IExpressionPart part)
        {
            // Unlike subscribing, this walk does not check the Subscribe flag and it includes a
            // method's first parameter.
            if (part == null) return;
            switch (part.GetType)
            {
                case ExpressionPartType.Collection:
                    foreach (var p in (part as IExpressionContainer).GetParts)
                    {
                        UnsubscribePart(context, helper, p);
                    }
                    break;
                case ExpressionPartType.Block:
                    UnsubscribePart(context, helper, (part as IExpressionBlock).GetPredicate);
                    UnsubscribePart(context, helper, (part as IExpressionBlock).GetThen);
                    UnsubscribePart(context, helper, (part as IExpressionBlock).GetElse);
                    break;
                case ExpressionPartType.Method:
                    foreach (var p in (part as IExpressionMethod).GetParameters)
                    {
                        UnsubscribePart(context, helper, p);
                    }
                    break;
                case ExpressionPartType.Function:
                    foreach (var p in (part as IExpressionFunction).GetParameters)
                    {
                        UnsubscribePart(context, helper, p);
                    }
                    break;
                case ExpressionPartType.Predicate:
                    foreach (var p in (part as IExpressionPredicate).GetParts)
                    {
                        UnsubscribePart(context, helper, p);
                    }
                    break;
                case ExpressionPartType.Equality:
                    UnsubscribePart(context, helper, (part as IExpressionEquality).GetPart1);
                    UnsubscribePart(context, helper, (part as IExpressionEquality).GetPart2);
                    break;
                case ExpressionPartType.Object:
                    UnsubsribeObject(context, helper, part as IExpressionObject);
                    break;
            }
        }

        static void SubsribeObject(IRootHelper context, IBaseHelper helper, IExpression expression, IExpressionObject obj)
        {
            switch (obj.GetObjectType)
            {
                case ExpressionObjectType.Keyword:

                    // Navigation here asks for templates, so a filtered path keeps templates
                    // alongside matching live keywords.
                    var keywords = NavigateKeywordExpression(context, helper, obj, true);
                    if (keywords == null) return;

                    if (keywords.Any())
                    {
                        foreach (IStructureLive keyword in keywords.Where(q => !q.Static))
                        {
                            // A missing keyword helper is created with the owning helper's parent
                            // as its parent.
                            if (keyword.Link == null) keyword.Link = new StructureHelper(helper.Parent as IStructureHelper, keyword, null, null);

                            // With an input, templates are skipped, and the subscription goes on
                            // the input value's helper, which is created when missing.
                            if (obj.GetInput != null)
                            {
                                if (!keyword.Template)
                                {
                                    var link = keyword.GetValBy(obj.GetInput);
                                    if (link == null) continue;
                                    if (link.Link == null) new ValueHelper(keyword.Link, link, null);
                                    // The same helper, expression and property are registered
                                    // once, so repeated binding does not duplicate subscribers.
                                    if (!link.Link.Subscribers.Any(q => q.Property == obj.GetProperty && q.Helper == helper && q.Expression == expression))
                                    {
                                        link.Link.Subscribers.Add(new ExpressionSubscribe(helper, expression, obj.GetProperty));
                                    }
                                }
                            }
                            else
                            {
                                if (!keyword.Link.Subscribers.Any(q => q.Property == obj.GetProperty && q.Helper == helper && q.Expression == expression))
                                {
                                    keyword.Link.Subscribers.Add(new ExpressionSubscribe(helper, expression, obj.GetProperty));
                                }
                            }
                        }
                    }
                    break;
                case ExpressionObjectType.Global:
                    var glb = NavigateGlobal(context, helper, obj);
                    if (glb != null)
                    {
                        // For globals and toc items the duplicate check ignores the property, so
                        // one registration covers a helper and expression even when it reads
                        // several properties.
                        if (glb.Link == null) glb.Link = new GlobalHelper(context, glb);
                        if (!glb.Link.Subscribers.Any(q => q.Helper == helper && q.Expression == expression))
                            glb.Link.Subscribers.Add(new ExpressionSubscribe(helper, expression, obj.GetProperty));
                    }
                    break;

                case ExpressionObjectType.Toc:
                    var toc = NavigateToc(context, helper, obj);
                    if (toc != null)
                    {
                        if (toc.Link == null) toc.Link = new TocHelper(context, toc, null);
                        if (!toc.Link.Subscribers.Any(q => q.Helper == helper && q.Expression == expression))
                            toc.Link.Subscribers.Add(new ExpressionSubscribe(helper, expression, obj.GetProperty));
                    }
                    break;
            }
        }

        static void UnsubsribeObject(IRootHelper context, IBaseHelper helper, IExpressionObject obj)
        {
            switch (obj.GetObjectType)
            {
                case ExpressionObjectType.Keyword:
                    // Unsubscribing navigates the same way as subscribing, templates included.
                    IEnumerable<IStructureItem> keywords = NavigateKeywordExpression(context, helper, obj, true);
                    if (keywords == null) return;
                    if (keywords.Any())
                    {
                        foreach (var k in keywords)
                        {
                            IStructureLive keyword = k as IStructureLive;
                            if (keyword != null && keyword.Link != null)
                            {
                                if (obj.GetInput != null)
                                {
                                    var link = keyword.GetValBy(obj.GetInput);
                                    if (link != null && link.Link != null)
                                        link.Link.Subscribers.RemoveAll(q => q.Helper == helper);
                                }
                                else
                                {
                                    keyword.Link.Subscribers.RemoveAll(q => q.Helper == helper);
                                }
                            }
                        }
                    }
                    break;
                case ExpressionObjectType.Global:
                    var glb = NavigateGlobal(context, helper, obj);
                    if (glb != null && glb.Link != null)
                    {
                        // An unresolved global, or one without a helper, has nothing to remove.
                        glb.Link.Subscribers.RemoveAll(q => q.Helper == helper);
                        return;
                    }
                    break;

                case ExpressionObjectType.Toc:
                    var toc = NavigateToc(context, helper, obj);
                    if (toc != null && toc.Link != null)
                    {
                        // As with keywords, all of the helper's subscriptions on the toc item are
                        // removed together.
                        toc.Link.Subscribers.RemoveAll(q => q.Helper == helper);
                    }
                    break;
            }
        }

        #endregion
    }

}
