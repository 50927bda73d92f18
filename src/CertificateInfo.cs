using LitJson;
using UnityEngine;

[UnityEngine.SerializeField]
public class CertificateInfo
{
    public string certificateId;
    public string getTime;
    public string getDate;
    public string certificateName;
    public string certificateNumber;
    public int certificateType;
    public int type;
}
