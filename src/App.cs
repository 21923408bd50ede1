/*
 * Creates the Xamarin.Forms application with MainPage as its root page.
 */
namespace MantisUpdater {
	public class App: Xamarin.Forms.Application {
		public App() {
			MainPage=new MainPage();
		}
	}
}
