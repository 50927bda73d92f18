/*
 * Plain message holding an integer type and a string payload.
 */
using UnityEngine;

[SerializeField]
public class SocketInfo
{
    public int type;
    public string info;
    public SocketInfo()
    {
    }
}
