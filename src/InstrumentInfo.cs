using LitJson;

[UnityEngine.SerializeField]
public class InstrumentInfo
{
	public string instrumentId { get; set; }
	public string instrumentState { get; set; }
	public string instrumentName { get; set; }

}
