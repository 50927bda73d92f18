using LitJson;

[UnityEngine.SerializeField]
public class GradeInfo
{  
    public string gradeName { get; set; }
    public string isPass { get; set; }
}
