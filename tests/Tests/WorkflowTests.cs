/*
 * Checks the workflow engine on two small IAction classes whose public properties become component
 * properties, found by name. Load builds a workflow with the factory, links properties between
 * steps and exports them to the root. It then turns the workflow into XML and rebuilds it with
 * CreateComponent("", xml), the way a stored workflow is loaded. The Executor returns a result
 * whose Properties hold the output values and whose UnhandledException holds any failure of a
 * step. The last test checks that a step's type is found through the resolver registered in the
 * container, even when the factory holds another resolver.
 */
using System;
using ALNEVIO.RSProduction.Framework;
using ALNEVIO.RSProduction.Framework.Infrastructure;
using ALNEVIO.RSProduction.Framework.Workflow;
using ALNEVIO.RSProduction.Framework.Workflow.Actions;
using ALNEVIO.RSProduction.Framework.Workflow.ComponentModel;
using Moq;
using Unity;
using Xunit;

namespace Tests
{
    public class WorkflowTests
    {
        public class AddAction : IAction
        {
            public int A { get; set; }
            public int B { get; set; }
            /// <summary>
            /// The private setter leaves Sum as an output only, set when Invoke runs.
            /// </summary>
            public int Sum { get; private set; }
            public void Initialize(IUnityContainer container) { }
            public void Invoke() { Sum = A + B; }
        }

        public class DoubleAction : IAction
        {
            public int Input { get; set; }
            public int Output { get; private set; }
            public void Initialize(IUnityContainer container) { }
            public void Invoke()
            {
                // A negative input makes the step fail, which the executor reports on its result.
                if (Input < 0) throw new InvalidOperationException("negative input");
                Output = Input * 2;
            }
        }

        // Builds root(A) -> add(A, B=3) -> double -> root(Result), saves it as XML and loads it
        // back the way a stored workflow is loaded.
        private static (IComponentFactory, IExecutor, IComponent) Load(int a)
        {
            var container = new UnityContainer();
            container.RegisterInstance<ILog>(new Log());
            container.RegisterInstance<ITypeResolver>(new TypeResolver());
            var factory = new ComponentFactory(container);
            var executor = new Executor(container, null, factory, container.Resolve<ILog>(), null);

            var root = factory.CreateComponent("root");
            var add = factory.CreatePrimitiveComponent("add", typeof(AddAction).AssemblyQualifiedName);
            var dbl = factory.CreatePrimitiveComponent("double", typeof(DoubleAction).AssemblyQualifiedName);
            // The double step is added before add; the run order therefore comes from the links,
            // not from the order steps were added.
            root.AddComponent(dbl);
            root.AddComponent(add);
            add.Properties.ByName("B").Value = 3;
            // The root's exported A, whose value is a, feeds add's A; with B fixed at 3 and a at
            // 4, Sum is 7.
            root.AddExportedPropertyLink(root.AddProperty("A", typeof(int), a), add.Properties.ByName("A"));
            root.AddLink(add.Properties.ByName("Sum"), dbl.Properties.ByName("Input"));
            // Output is exported to the root's Result; with a at 4 that is 7 doubled, 14.
            root.AddExportedPropertyLink(dbl.Properties.ByName("Output"), root.AddProperty("Result", typeof(int), 0));

            return (factory, executor, factory.CreateComponent("", root.ToXml()));
        }

        [Fact]
        public void StoredWorkflowRunsItsStepsInLinkOrder()
        {
            var (_, executor, workflow) = Load(4);

            var result = executor.Execute(workflow, new object());

            Assert.Null(result.UnhandledException);
            Assert.Equal(14, result.Properties.ByName("Result").Value);
            // The loaded workflow's own Result keeps its 0; the computed 14 is read from the
            // result only.
            Assert.Equal(0, workflow.Properties.ByName("Result").Value);
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 200)]
        public void ConditionalRunsOnlyTheChosenBranch(bool condition, int expected)
        {
            // Only the factory and executor are reused; the workflow Load built is discarded.
            var (factory, executor, _) = Load(0);
            var root = factory.CreateComponent("root");
            var cond = factory.CreateConditionalComponent("cond");
            root.AddComponent(cond);
            var outOfCond = cond.AddProperty("Out", typeof(int), 0);
            root.AddExportedPropertyLink(outOfCond, root.AddProperty("Result", typeof(int), 0));
            // The true branch doubles 1 and the false branch doubles 100, giving 2 or 200.
            foreach (var (branch, input) in new[] { (cond.TrueBranch, 1), (cond.FalseBranch, 100) })
            {
                var dbl = factory.CreatePrimitiveComponent("double", typeof(DoubleAction).AssemblyQualifiedName);
                branch.AddComponent(dbl);
                dbl.Properties.ByName("Input").Value = input;
                var outOfBranch = branch.AddProperty("Out", typeof(int), 0);
                branch.AddExportedPropertyLink(dbl.Properties.ByName("Output"), outOfBranch);
                // Both branches export to the same Out of the conditional, so Result holds
                // whichever branch ran.
                cond.AddExportedPropertyLink(outOfBranch, outOfCond);
            }
            cond.Properties.ByName("Condition").Value = condition;

            var result = executor.Execute(factory.CreateComponent("", root.ToXml()));

            Assert.Null(result.UnhandledException);
            Assert.Equal(expected, result.Properties.ByName("Result").Value);
        }

        [Fact]
        public void FailingStepIsReportedOnTheResult()
        {
            // A at -10 gives Sum -7, so the double step throws.
            var (_, executor, workflow) = Load(-10);

            var result = executor.Execute(workflow);

            Assert.IsType<InvalidOperationException>(result.UnhandledException);
        }

        [Fact]
        public void StepTypeKnownOnlyByItsFullNameIsFoundAheadOfAnotherResolver()
        {
            var fullName = typeof(DoubleAction).AssemblyQualifiedName;
            var first = new Mock<ITypeResolver>();
            // Only this resolver, registered in the container, maps the assembly-qualified name to
            // the type.
            first.Setup(r => r.Resolve(fullName)).Returns(typeof(DoubleAction));
            var container = new UnityContainer();
            container.RegisterInstance<ILog>(new Log());
            container.RegisterInstance(first.Object);
            var factory = new ComponentFactory(container);
            // The second resolver is a loose mock, so it returns null for any name.
            factory._typeResolvers.Add(new Mock<ITypeResolver>().Object);

            var step = factory.CreatePrimitiveComponent("double", fullName);

            // The step's Description is the resolved type's full name, so the container's resolver
            // found the type.
            Assert.Equal(typeof(DoubleAction).FullName, step.Description);
        }
    }
}
