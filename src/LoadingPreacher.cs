/// <summary>
/// A loading step: LoadingWindow calls Funtion(Para) when its progress reaches the step's key.
/// </summary>
public class LoadingPreacher
{
    public object Para;
    public PreacherFuntion Funtion;

    public LoadingPreacher(object para, PreacherFuntion funtion)
    {
        Para = para;
        Funtion = funtion;
    }
}
