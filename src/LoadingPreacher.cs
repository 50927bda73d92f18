/// <summary>
/// A loading step: LoadingWindow calls Function(Para) when its progress reaches the step's key.
/// </summary>
public class LoadingPreacher
{
    public object Para;
    public PreacherFunction Function;

    public LoadingPreacher(object para, PreacherFunction function)
    {
        Para = para;
        Function = function;
    }
}
