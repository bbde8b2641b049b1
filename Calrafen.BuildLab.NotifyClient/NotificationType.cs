namespace Calrafen.BuildLab.NotifyClient
{
  /// <summary>
  /// What a notification watches: completed builds (Data is part of the build's title) or
  /// check-ins (Data is a regular expression over the changed items' paths).
  /// </summary>
  public enum NotificationType
  {
    Build,
    Checkin
  }
}
