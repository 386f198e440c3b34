/*
 * Shows a menu page titled "#" with a hamburger icon beside the tabbed home page held by App.
 */
using Xamarin.Forms;

namespace AssistanceApp {
  public class AppMasterDetailPage :MasterDetailPage {
    public AppMasterDetailPage() {
      Master = new AppMenuPage() { Title = "#" ,
                                  Icon = AppImages.ICON_Nav_Hamburger};
      Detail = App.tabbedHome;
    }
  }
}
