/*
 * Single-method contract for dismissing the on-screen keyboard from shared code.
 */
namespace AssistanceApp
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
