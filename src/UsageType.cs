/// <summary>
/// Lists four usage kinds, EVENT_TICKET at 0 through FREE at 3.
/// </summary>
public enum UsageType
{
  EVENT_TICKET,
  NORMAL_TICKET,
  POINT,
  FREE
}
