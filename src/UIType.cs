using UnityEngine;

/// <summary>
/// UI窗体类型
/// </summary>
public class UIType
{
    /// <summary>
    /// 是否清空“栈集合”中的数据
    /// </summary>
    public bool IsClearStack;
    /// <summary>
    /// UI窗体类型
    /// </summary>
    public UIWindowType uiWindowType;
    /// <summary>
    /// UI窗体的显示类型
    /// </summary>
    public UIWindowShowMode uiWindowShowMode;
    /// <summary>
    /// UI窗体的透明度类型——透明，半透明，不透明
    /// </summary>
    public UIWindowLucenyType uiFormLucencyType;

    /// <summary>
    /// Scene defaults to Login. The other fields start at false or their enum's zero value.
    /// </summary>
    public EGameScene Scene = EGameScene.Login;
}
