/*
 * Binds the shared placeable browser to the decorate menu view model that ViewModelMaster holds.
 */
using Model;
using Model.Domain;
using MarkLight;
using MarkLight.Views.UI;
using Model.UI;

namespace View.Views
{
    public class DecorateMenu : PlaceableMenu
    {
        #region Properties
        public override PlaceableBrowserBase ViewModel
        {
            get { return ViewModelMaster.DecorateMenuViewModel; }
        }
        #endregion
    }
}
