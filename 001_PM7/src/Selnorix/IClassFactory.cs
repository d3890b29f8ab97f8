namespace PM7.Selnorix
{
    /// <summary>
    /// Makes a new instance of TClass.
    /// </summary>
    public interface IClassFactory<TClass>
    {
        TClass NewInstance();
    }
}
