using System;
using AppBootstrap;
using MarkLight;
using MarkLight.Views.UI;

namespace View.Views
{
    /// <summary>
    /// Menu bar whose texture tint follows AppState.
    /// </summary>
    public class MenuBar : UIView
    {
        public _Color TextureTint = new _Color();
    
        public override void Initialize()
        {
            // The tint is applied once here and again on every set of PlayMode.
            AppState.PlayMode.ValueSet += PlayModeChanged;
            SetValue("TextureTint", AppState.TextureTint);
            base.Initialize();
        }
    
        void PlayModeChanged(object sender, EventArgs e)
        {
            SetValue("TextureTint", AppState.TextureTint);
        }
    }
}
