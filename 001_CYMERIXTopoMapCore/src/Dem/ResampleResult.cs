using BitMiracle.LibTiff.Classic;
using CYMERIX.TopoMap.Core.Geo;

namespace CYMERIX.TopoMap.Core.Dem
{
    /// <summary>Resultado da reamostragem de uma malha nativa para o layout dos quadrantes DSG.</summary>
    public sealed class ResampleResult
    {
        public ResampleResult(ElevationGrid grid, UtmGridLayout layout, long nodesOutsideSource)
        {
            Grid = grid;
            Layout = layout;
            NodesOutsideSource = nodesOutsideSource;
        }

        /// <summary>Malha reamostrada ao layout.</summary>
        public ElevationGrid Grid { get; }

        /// <summary>Layout ao qual a malha foi reamostrada.</summary>
        public UtmGridLayout Layout { get; }

        /// <summary>Nós fora dos limites da malha de origem.</summary>
        public long NodesOutsideSource { get; }
    }
}
