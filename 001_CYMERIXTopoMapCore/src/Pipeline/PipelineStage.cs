namespace CYMERIX.TopoMap.Core.Pipeline;

/// <summary>
/// Ordered stage of the Generate pipeline.
/// </summary>
public enum PipelineStage
{
    /// <summary>
    /// Validating inputs.
    /// </summary>
    Validating = 0,
    
    /// <summary>
    /// Downloading source tiles.
    /// </summary>
    Downloading = 1,
    
    /// <summary>
    /// Reading and decoding raster data.
    /// </summary>
    Reading = 2,
    
    /// <summary>
    /// Resampling the data grid.
    /// </summary>
    Resampling = 3,
    
    /// <summary>
    /// Extracting contours.
    /// </summary>
    Contouring = 4,
    
    /// <summary>
    /// Pipeline successfully completed.
    /// </summary>
    Done = 5,
}
