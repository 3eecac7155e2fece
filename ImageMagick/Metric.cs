/*
 * Names the image-comparison metrics as integer codes.
 */
namespace ImageMagick
{
  /// <summary />
  public enum Metric
  {
    Undefined = 0,
    AbsoluteError = 1,
    MeanAbsoluteError = 2,
    MeanErrorPerPixel = 3,
    MeanSquaredError = 4,
    PeakAbsoluteError = 5,
    PeakSignalToNoiseRatio = 6,
    RootMeanSquaredError = 7,
    NormalizedCrossCorrelationError = 8,
    FuzzError = 9,
    /// <summary>
    /// Shares 0 with Undefined, so both names are the same value.
    /// </summary>
    UndefinedError = 0,
    PerceptualHashErrorMetric = 255,
  }
}
