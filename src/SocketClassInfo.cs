/*
 * Client-to-server message with token, class number, type and name; type defaults to 2, and Init
 * blanks the token and class number but leaves type and name.
 */
using UnityEngine;
/// <summary>
/// 客户端发送给服务器
/// </summary>
[SerializeField]
public class SocketClassInfo
{
    public string token;
    public string classNumber;
    public int type = 2; //0以及1退出操作 ； 2进入客户
    public string name;

    public SocketClassInfo()
    {

    }

    public void Init()
    {
        token = string.Empty;
        classNumber = string.Empty;
    }
}
