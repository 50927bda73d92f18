/// <summary>
/// 单利模式
/// </summary>
/// <typeparam name="T"></typeparam>
public abstract class Singleton<T> where T:new()
{
    /// <summary>
    /// 实例, 静态变量
    /// </summary>
    private static T _instance;

    /// <summary>
    /// 仅仅使用实例属性
    /// </summary>
    public static T Instance
    {
        get
        {
            // The unlocked check skips the lock once the instance exists; the second check inside
            // the lock stops two threads that both saw null from each creating a T.
            if(_instance == null)
            {
                lock (_lock)
                {
                    if (_instance == null)
                    {
                        _instance = new T();
                    }
                }
            }

            return _instance;
        }
    }

    private static object _lock = new object();

    /// <summary>
    /// Protected so only subclasses can call it; Instance builds T through the public parameterless
    /// constructor that the new() constraint requires.
    /// </summary>
    protected Singleton()
    {
    }
}
