/*
 * Binds the shared placeable browser to the summon menu view model that ViewModelMaster holds.
 */
using Model;
using Model.Domain;
using MarkLight;
using MarkLight.Views.UI;
using Model.UI;

namespace View.Views
{
    public class SummonMenu : PlaceableMenu
    {
        #region Properties
        public override PlaceableBrowserBase ViewModel
        {
            get { return ViewModelMaster.SummonMenuViewModel; }
        }
        #endregion
    }
}
