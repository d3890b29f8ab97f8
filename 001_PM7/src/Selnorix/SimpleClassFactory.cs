/*
 * Factories that make objects with the parameterless constructor; a value type's default is
 * non-null, so structs come back as their default value and classes as new TClass().
 */
namespace PM7.Selnorix
{
    public class SimpleClassFactory<TInterface, TClass> : IClassFactory<TInterface>
        where TClass : TInterface, new()
    {
        public TInterface NewInstance()
        {
            var instance = default(TClass) != null ? default(TClass) : new TClass();
            return instance;
        }
    }

    public class SimpleClassFactory<TClass> : IClassFactory<TClass>
        where TClass : new()
    {
        public TClass NewInstance()
        {
            var instance = default(TClass) != null ? default(TClass) : new TClass();
            return instance;
        }
    }
}
