// Stand-in for a Xamarin.Forms platform head: shows the real App's page as a terminal would;
// each Enter clicks the button, end of input quits.
using System;
using System.Linq;
using Xamarin.Forms;
namespace MantisUpdater.Host {
	static class Program {
		static void Main() {
			var page=Platform.Start();
			foreach(var label in ((Layout<View>)page.Content).Children.OfType<Label>())
				Console.WriteLine(label.Text);
			page.FindByName<Editor>("status").TextChanged+=(sender,args)=>{
				var old=args.OldTextValue??"";
				Console.Write(args.NewTextValue.StartsWith(old)?args.NewTextValue.Substring(old.Length):args.NewTextValue);
			};
			Console.WriteLine("[ "+page.FindByName<Button>("button").Text+" ]");
			while(Console.ReadLine()!=null)
				Console.WriteLine("[ "+Platform.Click(page)+" ]");
		}
	}
}
