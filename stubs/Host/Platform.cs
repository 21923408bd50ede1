// Stand-in for a Xamarin.Forms platform head, which no platform that runs here has: it gives
// Xamarin.Forms the few platform services that the app calls, starts the real App and clicks its button.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
namespace MantisUpdater.Host {
	public class Platform: IPlatformServices, ISystemResourcesProvider {
		public static ContentPage Start() {
			var platform=new Platform();
			Device.PlatformServices=platform;
			DependencyService.RegisterSingleton<ISystemResourcesProvider>(platform);
			return (ContentPage)new App().MainPage;
		}

		public static string Click(ContentPage page) {
			var button=page.FindByName<Button>("button");
			button.SendClicked();
			SpinWait.SpinUntil(()=>button.IsEnabled);
			return button.Text;
		}

		public bool IsInvokeRequired=>false;
		public string RuntimePlatform=>"Console";
		public OSAppTheme RequestedTheme=>OSAppTheme.Light;
		/// <summary>
		/// Runs the action at once on the calling thread, where a real platform head queues it onto
		/// the UI thread; IsInvokeRequired is false to match.
		/// </summary>
		public void BeginInvokeOnMainThread(Action action)=>action();
		public Assembly[] GetAssemblies()=>AppDomain.CurrentDomain.GetAssemblies();
		public double GetNamedSize(NamedSize size,Type targetElementType,bool useOldSizes)=>14;
		public Color GetNamedColor(string name)=>Color.Default;
		public IResourceDictionary GetSystemResources()=>new ResourceDictionary();
		public Ticker CreateTicker()=>throw new NotSupportedException();
		public string GetHash(string input)=>throw new NotSupportedException();
		public string GetMD5Hash(string input)=>throw new NotSupportedException();
		public SizeRequest GetNativeSize(VisualElement view,double widthConstraint,double heightConstraint)=>throw new NotSupportedException();
		public Task<Stream> GetStreamAsync(Uri uri,CancellationToken cancellationToken)=>throw new NotSupportedException();
		public IIsolatedStorageFile GetUserStoreForApplication()=>throw new NotSupportedException();
		public void OpenUriAction(Uri uri)=>throw new NotSupportedException();
		public void QuitApplication()=>throw new NotSupportedException();
		public void StartTimer(TimeSpan interval,Func<bool> callback)=>throw new NotSupportedException();
	}
}
