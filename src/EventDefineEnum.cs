/// <summary>
/// Message names sent through MsgDispatcher as text.
/// </summary>
public enum EventDefineEnum
{
    OpenTip,
}
