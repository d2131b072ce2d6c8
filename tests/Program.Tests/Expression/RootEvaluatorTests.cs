/*
 * Builds group #G*30 with the given expressions and four keywords: 1 is 10, 2 is 20, 3 is an empty
 * decimal and 4 is an empty string. The structures are bound and evaluated, and the test then
 * checks that a change to one value recomputes the keywords that depend on it.
 */
using System.Linq;
using BRINEMEX.Expression;
using BRINEMEX.Factory;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using Xunit;

namespace Program.Tests.Expression
{
    /// <summary>
    /// The live model as LiveSession builds it: structures added to a RootHelper, bound and
    /// evaluated by RootEvaluator, then kept up to date through the subscriptions.
    /// </summary>
    public class RootEvaluatorTests
    {
        /// <summary>
        /// The value gets id 1, so "#K*1.1" means value 1 of keyword 1.
        /// </summary>
        static IStructureLive Keyword(int k, ValType type, object value) =>
            StructureFactory.CreateCustom(IDT.Parse("#K*" + k),
                new IValueItem[] { StructureFactory.AnyValueParam(type, 1, InputType.None, true, true, value, null) });

        /// <summary>
        /// The path starts at the root, then goes to the group, then to the keyword.
        /// </summary>
        static IStructureLive K(IRootHelper root, int k) => root.GetStructureItem(IDT.ParsePath("~#G*30;#K*" + k));

        static IRootHelper Plan(params string[] rules)
        {
            var group = StructureFactory.CreateCustom(IDT.Parse("#G*30"), null,
                rules.Select(r => ExpressionFactory.CreateExpression(null, r)).ToList(), null,
                new[] { Keyword(1, ValType.Decimal, 10m), Keyword(2, ValType.Decimal, 20m), Keyword(3, ValType.Decimal, null), Keyword(4, ValType.String, null) });
            var root = new RootHelper(1, 1, true);
            root.AddStructures(new[] { group });
            // Binding must come before the first evaluation, so that the expressions can find the
            // keywords they name.
            RootEvaluator.BindStructures(root, root, root.Structures, true);
            RootEvaluator.EvalStructures(root, root.Structures);
            return root;
        }

        [Fact]
        public void SumAndConditionFollowAChange()
        {
            var root = Plan("SET(#K*3.1, SUM(#K*1.1, #K*2.1))", "IF(#K*3.1 > 50){SET(#K*4.1, 'high')}ELSE{SET(#K*4.1, 'low')}",
                "IF(#K*3.1 > 50){SET(~.Triggered, true)}");
            // 10 + 20 = 30, which is not above 50, so keyword 4 is "low" and Triggered stays
            // false.
            Assert.Equal(30m, K(root, 3).GetVal(1).Object);
            Assert.Equal("low", K(root, 4).GetVal(1).Object);
            Assert.False(root.Triggered);

            // The change goes through the value's link, with true as the last argument; the
            // asserts below expect the dependent keywords to be recomputed from it.
            K(root, 1).GetVal(1).Link.SetProperty(ExpressionProperty.Value, 40m, true);

            // 40 + 20 = 60, which is above 50, so keyword 4 becomes "high", Triggered is set and
            // the root is marked dirty.
            Assert.Equal(60m, K(root, 3).GetVal(1).Object);
            Assert.Equal("high", K(root, 4).GetVal(1).Object);
            Assert.True(root.Triggered);
            Assert.True(((IStructureHelper)root).IsDirty);
        }

        [Fact]
        public void SumOfEmptyItemsIsEmptyNotZero()
        {
            var root = Plan("SET(#K*3.1, SUM(#K*1.1, #K*2.1))");

            K(root, 1).GetVal(1).Link.SetProperty(ExpressionProperty.Value, null, true);
            K(root, 2).GetVal(1).Link.SetProperty(ExpressionProperty.Value, null, true);

            // A SUM over two empty values stays empty instead of becoming 0.
            Assert.Null(K(root, 3).GetVal(1).Object);
        }
    }
}
