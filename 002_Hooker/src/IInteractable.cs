/*
 * Declares a settable activated flag and a read-only INTERACTTYPE kind.
 */
namespace Hooker{
	interface IInteractable{
		bool activated{
			get;
			set;
		}
		INTERACTTYPE type{
			get;
		}

	}
}
