namespace Fenravio.BellaTro.CloneDetection
{
    /// <summary>
    /// The clone category of a cluster, with the heading its report uses.
    /// </summary>
    public class CloneClusterType
    {
        public ClusterType type;

        public CloneClusterType(ClusterType type)
        {
            this.type = type;
        }

        /// <summary>
        /// The heading of a cluster's report text.
        /// </summary>
        public string GetDescription()
        {
            switch (type)
            {
                case ClusterType.TypeI:
                    return "Type I clone: same values and formats";
                case ClusterType.TypeII:
                    return "Type II clone: same formats, different values";
                case ClusterType.TypeIII:
                    return "Type III clone: different formats";
                default:
                    return "Unidentified clone";
            }
        }
    }
}
