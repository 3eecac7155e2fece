namespace ImageMagick
{
  /// <summary>
  /// The native StorageType: the element type of pixel data, at its native values.
  /// </summary>
  public enum StorageType
  {
    CharPixel = 1,
    DoublePixel = 2,
    FloatPixel = 3,
    IntegerPixel = 4,
    LongPixel = 5,
    QuantumPixel = 6,
    ShortPixel = 7,
  }
}
