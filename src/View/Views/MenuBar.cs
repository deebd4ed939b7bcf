using System;
using static AppBootstrap;
using MarkLight;
using MarkLight.Views.UI;

namespace View.Views
{
    /// <summary>
    /// Menu bar whose texture tint follows Session.MapTint.
    /// </summary>
    public class MenuBar : UIView
    {
        public _Color TextureTint = new _Color();
    
        public override void Initialize()
        {
            // The tint is applied once here and again on every set of Session.IsLocked.
            Session.IsLocked.ValueSet += PlayModeChanged;
            SetValue("TextureTint", Session.MapTint);
            base.Initialize();
        }
    
        void PlayModeChanged(object sender, EventArgs e)
        {
            SetValue("TextureTint", Session.MapTint);
        }
    }
}
