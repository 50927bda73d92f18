using LitJson;
using UnityEngine;

    [UnityEngine.SerializeField]
public class CourseInfo
{
    public int courseId { get; set; }
    public int courseState { get; set; }
    public string courseName { get; set; }
}
