/*
 * One test assigns a graph of two nodes to the diagram editor's RSGraph. It checks which links
 * into those nodes become diagram links. It then cuts one link's target and checks what
 * SaveAndClean disables and saves. The data model mock records every saved item in call order.
 */
using System;
using System.Collections.Generic;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Moq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The production flow diagram as its editor builds it from a stored graph, and its save.
    /// </summary>
    public class ProductionFlowDiagramTests
    {
        public class Node : RSProxyItem
        {
            public List<object> IncomingLinks { get; set; } = new List<object>();
        }

        public class Link : RSProxyItem
        {
            public object Source { get; set; }
            public object Destination { get; set; }
        }

        public class Graph : RSProxyItem
        {
            public List<object> Nodes { get; set; } = new List<object>();
        }

        [Fact]
        public void TheDiagramJoinsTheGraphsNodesAndOnSaveDropsLinksThatLostAnEnd()
        {
            var press = new Node { ID = Guid.NewGuid() };
            var oven = new Node { ID = Guid.NewGuid() };
            var elsewhere = new Node { ID = Guid.NewGuid() };
            // Destination is left unset here; assigning the graph is expected to fill it with
            // oven.
            var pressToOven = new Link { ID = Guid.NewGuid(), Source = press };
            // This link's source is not in the graph's Nodes, so it has no end inside the diagram.
            var fromElsewhere = new Link { ID = Guid.NewGuid(), Source = elsewhere };
            oven.IncomingLinks.Add(pressToOven);
            oven.IncomingLinks.Add(fromElsewhere);
            var graph = new Graph { ID = Guid.NewGuid(), Nodes = { press, oven } };

            var saved = new List<IRSProxyItem>();
            var model = new Mock<IDataModel>();
            model.Setup(m => m.Save(It.IsAny<IRSProxyItem>())).Callback<IRSProxyItem>(saved.Add);
            var environment = Mock.Of<ALNEVIO.RSProduction.Framework.UI.Model.IEnvironment>(x => x.Model == model.Object);

            // Assigning Graph is what builds InternalItems and InternalLinks.
            var diagram = new ALNEVIO.RSProduction.Modules.OfficeTools.ViewModel.Report.DiagramViewModel.RSGraph(environment) { Graph = graph };

            // the link from a node outside the graph is left out; the other joins its two nodes
            Assert.Equal(2, diagram.InternalItems.Count);
            var link = Assert.Single(diagram.InternalLinks);
            Assert.Same(press, link.Source.Item);
            Assert.Same(oven, link.Target.Item);
            Assert.Same(oven, pressToOven.Destination);

            // Clearing the target leaves the link without one end.
            link.Target = null;
            diagram.SaveAndClean();

            Assert.Empty(diagram.InternalLinks);
            Assert.True(pressToOven.Disabled);
            Assert.Null(pressToOven.Destination);
            // Expected save order: first the disabled link, then the nodes in graph order, then
            // the graph itself.
            Assert.Equal(new IRSProxyItem[] { pressToOven, press, oven, graph }, saved);
        }
    }
}
