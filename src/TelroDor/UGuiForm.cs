using UnityGameFramework.Runtime;

namespace TelroDor
{
    /// <summary>
    /// Base of every UI form of the game. The panels override OnInit/OnOpen/OnUpdate/OnClose and
    /// close themselves through Close.
    /// </summary>
    public abstract class UGuiForm : UIFormLogic
    {
        /// <summary>
        /// Forms have no fade-out, so the form is closed at once whatever ignoreFade says.
        /// </summary>
        public void Close(bool ignoreFade)
        {
            GameEntry.UI.CloseUIForm(UIForm.SerialId);
        }
    }
}
