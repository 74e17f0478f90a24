/*
 * Declares an interface with a single readable and writable hooked flag.
 */
namespace Hooker
{
    interface IHookable
    {
        bool hooked
        {
            get;
            set;
        }
    }
}
