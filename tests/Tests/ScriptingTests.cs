using System.Linq;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Scripting;
using Unity;
using Xunit;

// The Python host loads every assembly of the domain into its runtime; Mono's class loader can
// crash when other tests load types at the same time, so the tests run one after another.

namespace Tests
{
    public class ScriptingTests
    {
        private static readonly IPythonHost Host = new PythonHost(new UnityContainer(), new Log());

        [Fact]
        public void ExpressionIsEvaluatedWithTheScopeVariables()
        {
            var scope = Host.CreateEmptyScope();
            scope.SetVariable("x", 20);

            var result = Host.ExecuteExpression("x + 22", scope);

            Assert.Equal(42, result);
        }

        [Fact]
        public void ScriptChangesVariablesOfTheScopeOnly()
        {
            var scope = Host.CreateEmptyScope();
            scope.SetVariable("total", 1);

            Host.ExecuteExpression("total = total * 5\ncreated = 3", scope);

            Assert.Equal(5, scope.GetVariable("total"));
            Assert.DoesNotContain("created", scope.GetVariableNames().ToList());
        }
    }
}
