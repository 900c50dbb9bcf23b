namespace DataModel
{
  /// <summary>
  /// Names are written into JSON and numbers into SQLite, so both stay as they are.
  /// </summary>
  public enum SensorType
  {
    Unknown = 0,
    BelmetecGlog = 1,
    BelmetecGlog2 = 2,
    ZalnefenRolog = 3
  }

  public enum Orientation
  {
    Unknown = 0,
    PositiveX,
    NegativeX,
    PositiveY,
    NegativeY,
    PositiveZ,
    NegativeZ
  }

  public enum Lifespan
  {
    VeryShortTerm,
    ShortTerm,
    ShortMidTerm,
    MidTerm,
    MidLongTerm,
    LongTerm,
    ShockDisabled
  }

  public enum ActivityStates
  {
    PreConfigured,
    Active,
    Logging,
    Stopped
  }
}
