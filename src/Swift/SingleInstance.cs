/*
 * Gives one shared T per type argument, built with new T() on the first read of Instance and
 * reused after that.
 */
namespace Swift
{
    public class SingleInstance<T> where T : new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                    instance = new T();
                return instance;
            }
        }
    }
}
