/*
 * Two serializable message shapes made only of strings: OperationGameInfo carries a time, class
 * number and token, and ReplyInfo returns a class number, token and order number, with a filling
 * constructor and an empty one.
 */
using System;

/// <summary>
/// 请求游戏操作计算游戏获得相应的信息
/// </summary>
[Serializable]
public class OperationGameInfo
{
    public string time;
    public string classNumber;
    public string token;
}

/// <summary>
/// 返回游戏的反馈信息
/// </summary>
[Serializable]
public class ReplyInfo
{
    public string classNumber;
    public string token;
    public string orderNumber;

    public ReplyInfo(string classNumber, string token, string orderNumber)
    {
        this.classNumber = classNumber;
        this.token = token;
        this.orderNumber = orderNumber;
    }
    public ReplyInfo()
    {
    }

}
