/// <summary>
/// Creates one T with its parameterless constructor on the first Instance read and returns that
/// same object afterwards.
/// </summary>
public class Singleton<T> where T : new()
{
    public Singleton()
    {
    }

    static public T Instance
    {
        get
        {
            if (instance == null)
            {
                instance=new T();
            }
            return instance;
        }
    }//Instance

    static private T instance=default(T);

}
