/*
 * Defines four clone cluster kinds: TypeI, TypeII, TypeIII and Unidentified.
 */
namespace Fenravio.BellaTro.CloneDetection
{
    public enum ClusterType
    {
        TypeI,
        TypeII,
        TypeIII,
        Unidentified
    }
};
