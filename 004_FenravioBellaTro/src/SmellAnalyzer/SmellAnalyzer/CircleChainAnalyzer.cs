/*
 * Builds a directed graph with one node per worksheet and one edge per worksheet connection, then
 * runs a depth-first search that stamps each node with discovery and finish times and a parent
 * link. Any edge leading from a DFS descendant back to one of its ancestors closes a cycle. That
 * cycle is rebuilt from the parent links, ordered by discovery time, and reported as a smell. The
 * smell's explanation lists each hop's source cell. The nodes carry mutable traversal state, so
 * the search must run before cycle extraction, and a fresh graph is built on every call.
 */
namespace Fenravio.BellaTro.SmellAnalyzer.SmellAnalyzer
{
    using System.Collections.Generic;
    using System.Linq;
    using Fenravio.BellaTro.DataModel;
    using global::BellaTro.Domain.Observation;
    using global::BellaTro.Infrastructure.AppUtils;

    public class CircleChainAnalyzer : RiskAnalyzer
    {
        private const int MinimumNumberOfNodesInChain = 2;

        public CircleChainAnalyzer()
            : base()
        {
            this.AnalysisType = ObservationType.CircularChain;
        }

        /// <summary>
        /// The steps must run in this order, because GetCycles reads the DiscoveryTime, FinishTime
        /// and Parent values that ConstructDepthTree writes.
        /// </summary>
        public override void CalculateRisk(Spreadsheet spreadsheet)
        {
            // Construct workbook graph
            WorksheetGraph worksheetGraph = this.ConstructWorkbookGraph(spreadsheet);

            // Construct depth tree
            this.ConstructDepthTree(worksheetGraph);

            // Search for cycles in the graph using Depth First Search algorithm
            List<WorksheetChain> cycles = this.GetCycles(worksheetGraph);

            // Each qualifying cycle adds one smell to the inherited Smells list.
            foreach (WorksheetChain chain in cycles.Where(x => x.Nodes.Count >= MinimumNumberOfNodesInChain))
            {
                this.Smells.Add(this.CreateCircleChainSmell(chain));
            }
        }

        private Smell CreateCircleChainSmell(WorksheetChain chain)
        {
            Worksheet sourceWorksheet;
            List<string> explanationArguments = this.GetExplanationArguments(chain, out sourceWorksheet);

            Smell circularChainSmell =
                new Smell(this.AnalysisType, sourceWorksheet, RiskSourceType.WorksheetConnections, DefaultRiskValue, RefactoringType.TestCircularChain, null, explanationArguments, null);

            return circularChainSmell;
        }

        /// <summary>
        /// For chain A, B, C this yields "A,loc,B", "B,loc,C", "C,loc,A", then "3", then
        /// "loc,formula" of the A-to-B source cell. Consecutive nodes are tree parent and child
        /// after ExtractChain sorts them, so a matching edge exists for each pair.
        /// </summary>
        private List<string> GetExplanationArguments(WorksheetChain chain, out Worksheet sourceWorksheet)
        {
            List<string> explanationArguments = new List<string>();

            for (int i = 0; i < chain.Nodes.Count - 1; i++)
            {
                var sourceEdge = chain.Nodes[i].Edges.First(x => x.NeighbourWorksheet.WorksheetName == chain.Nodes[i + 1].WorksheetName);

                explanationArguments.Add(string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), chain.Nodes[i].WorksheetName, sourceEdge.Source.Location.ToString(), sourceEdge.NeighbourWorksheet.WorksheetName));
            }

            // The closing entry uses the back edge from the deepest node to the start node, which
            // is the edge that made this a cycle.
            var lastEdge = chain.Nodes.Last().Edges.First(x => x.NeighbourWorksheet.WorksheetName == chain.Nodes.First().WorksheetName);

            explanationArguments.Add(string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), chain.Nodes.Last().WorksheetName, lastEdge.Source.Location.ToString(), lastEdge.NeighbourWorksheet.WorksheetName));

            explanationArguments.Add(chain.Nodes.Count.ToString());

            // The first hop's edge is looked up again to report its cell and formula, and its
            // cell's worksheet becomes the smell's source worksheet.
            var reference = chain.Nodes[0].Edges.First(x => x.NeighbourWorksheet.WorksheetName == chain.Nodes[1].WorksheetName);

            explanationArguments.Add(string.Join(AppWideConfig.MarkerConfig.CommaSeparator.ToString(), reference.Source.Location, reference.Source.Formula));

            sourceWorksheet = reference.Source.Worksheet;

            return explanationArguments;
        }

        /// <summary>
        /// One timestamp is shared across all searches, so intervals from separate DFS trees never
        /// overlap. Starting only from still-white nodes gives unreachable worksheets times too.
        /// </summary>
        private void ConstructDepthTree(WorksheetGraph graph)
        {
            int timestamp = 0;

            foreach (var node in graph.Nodes)
            {
                if (node.State == NodeState.White)
                {
                    this.DepthFirstSearch(node, ref timestamp);
                }
            }
        }

        /// <summary>
        /// The test start.d &lt; x.d &lt; x.f &lt; start.f holds only when x is a DFS descendant of
        /// start, so x's edge to start is a back edge. Example: A(1,6) to B(2,5) to C(3,4), with C
        /// linking to A, gives 1&lt;3&lt;4&lt;6 and the cycle A, B, C. The name check excludes
        /// self-loops.
        /// </summary>
        private List<WorksheetChain> GetCycles(WorksheetGraph graph)
        {
            List<WorksheetChain> cycles = new List<WorksheetChain>();

            foreach (WorksheetNode startNode in graph.Nodes)
            {
                // Extract cycle
                foreach (var node in graph.Nodes.Where(x => x.Edges.Any(e => e.NeighbourWorksheet.WorksheetName == startNode.WorksheetName && startNode.WorksheetName != x.WorksheetName)))
                {
                    if (startNode.DiscoveryTime < node.DiscoveryTime && node.DiscoveryTime < node.FinishTime && node.FinishTime < startNode.FinishTime)
                    {
                        cycles.Add(this.ExtractChain(startNode, node));
                    }
                }
            }

            return cycles;
        }

        /// <summary>
        /// Incrementing the timestamp both before discovery and after finish gives each node a
        /// distinct interval with d &lt; f, and descendants' intervals nest inside their
        /// ancestors'. Parent is set only for white neighbours, so the links form a tree. Recursion
        /// depth grows with path length.
        /// </summary>
        private void DepthFirstSearch(WorksheetNode node, ref int timestamp)
        {
            node.State = NodeState.Gray;

            timestamp = timestamp + 1;

            node.DiscoveryTime = timestamp;

            foreach (var neighbour in node.Edges)
            {
                if (neighbour.NeighbourWorksheet.State == NodeState.White)
                {
                    neighbour.NeighbourWorksheet.Parent = node;

                    this.DepthFirstSearch(neighbour.NeighbourWorksheet, ref timestamp);
                }
            }

            node.State = NodeState.Black;

            timestamp = timestamp + 1;

            node.FinishTime = timestamp;
        }

        /// <summary>
        /// Nodes and neighbours are matched by worksheet name, so a duplicate name resolves to the
        /// first such node. Each edge takes only the first entry of the connection's Cells. First
        /// throws if there are no cells or the connected sheet is not in the workbook.
        /// </summary>
        private WorksheetGraph ConstructWorkbookGraph(Spreadsheet spreadsheet)
        {
            // Get all worksheets
            WorksheetGraph graph = new WorksheetGraph { Nodes = spreadsheet.Worksheets.Select(x => new WorksheetNode { WorksheetName = x.Name }).ToList() };

            foreach (var worksheet in spreadsheet.Worksheets)
            {
                WorksheetNode worksheetNode = graph.Nodes.First(x => x.WorksheetName == worksheet.Name);

                worksheetNode.Edges = worksheet.WorksheetConnections.Select(x =>
                {
                    return new WorksheetEdge
                    {
                        Source = x.Cells.First().Key,
                        Destination = x.Cells.First().Value,
                        NeighbourWorksheet = graph.Nodes.First(n => n.WorksheetName == x.ConnectedSheet.Name)
                    };
                }).ToList();
            }

            return graph;
        }

        /// <summary>
        /// Walks parent links upward from the descendant until reaching the start node's child,
        /// adding each ancestor, then sorts by discovery time into path order. Example: start A,
        /// end C, C.Parent B, B.Parent A gives [A, C, B], sorted to [A, B, C]. If the end's parent
        /// is the start node, the chain stays at two nodes.
        /// </summary>
        private WorksheetChain ExtractChain(WorksheetNode startNode, WorksheetNode endNode)
        {
            WorksheetNode node = endNode;

            var cycle = new WorksheetChain { Nodes = new List<WorksheetNode> { startNode, node } };

            while (node.Parent != null && node.Parent.WorksheetName != startNode.WorksheetName)
            {
                node = node.Parent;

                cycle.Nodes.Add(node);
            }

            cycle.Nodes = cycle.Nodes.OrderBy(x => x.DiscoveryTime).ToList();

            return cycle;
        }

        private class WorksheetChain
        {
            public WorksheetChain()
            {
                this.Nodes = new List<WorksheetNode>();
            }

            public List<WorksheetNode> Nodes { get; set; }
        }

        private class WorksheetGraph
        {
            public WorksheetGraph()
            {
                this.Nodes = new List<WorksheetNode>();
            }

            public List<WorksheetNode> Nodes { get; set; }
        }

        /// <summary>
        /// State, DiscoveryTime, FinishTime and Parent are written by DepthFirstSearch. Edges is
        /// filled by ConstructWorkbookGraph.
        /// </summary>
        private class WorksheetNode
        {
            public WorksheetNode()
            {
                this.State = NodeState.White;

                this.Edges = new List<WorksheetEdge>();
            }

            public string WorksheetName { get; set; }

            public WorksheetNode Parent { get; set; }

            public NodeState State { get; set; }

            public int DiscoveryTime { get; set; }

            public int FinishTime { get; set; }

            public List<WorksheetEdge> Edges { get; set; }
        }

        /// <summary>
        /// Source and Destination are the key and value of the first entry in the connection's
        /// Cells.
        /// </summary>
        private class WorksheetEdge
        {
            public Cell Source { get; set; }

            public Cell Destination { get; set; }

            public WorksheetNode NeighbourWorksheet { get; set; }
        }

        /// <summary>
        /// White means unvisited, Gray means on the current search path, and Black means finished.
        /// </summary>
        private enum NodeState
        {
            White,
            Gray,
            Black
        }
    }
}
