using LitJson;

    [UnityEngine.SerializeField]
public class ClassTypeInfo
{
    public int classTypeId { get; set; }
    public int classTypeState { get; set; }
    public string classTypeName { get; set; }
}
