namespace ImageMagick
{
  /// <summary>
  /// The native FilterTypes that a resize uses, at their native values.
  /// </summary>
  public enum FilterType
  {
    Undefined = 0,
    Point = 1,
  }
}
