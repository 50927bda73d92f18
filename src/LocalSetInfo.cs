using System.Collections.Generic;
[UnityEngine.SerializeField]
public class LocalSetInfo
{
	public List<string> vipUserPermission=new List<string>();
	public List<string> vipUserTime = new List<string>();
	public List<string> userAccount = new List<string>();

}
