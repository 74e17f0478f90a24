/*
 * Names the two interaction kinds, touch and pressUp, for IInteractable.
 */
namespace Hooker
{
    public enum INTERACTTYPE
    {
        touch,
        pressUp
    }
}
