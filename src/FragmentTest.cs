/*
 * Two fragments inflate the same sample layout, and each fills its text view with a fixed sentence
 * in its own color. They derive from the platform Android.App.Fragment, not the support-library
 * one.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace DorroTec
{
	/// <summary>
	/// Fragment testing piece
	/// </summary>
	public class FragmentA : Fragment
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Passing false leaves attaching the view to the container to the fragment manager.
			View sample = inflater.Inflate(Resource.Layout.samplefragment, container, false);
			TextView text = sample.FindViewById<TextView>(Resource.Id.sampletext);
			text.Text = "Hello I am a fragment";
			text.SetTextColor(Android.Graphics.Color.Red);

			return sample;
		}
	}

	/// <summary>
	/// Fragment testing piece
	/// </summary>
	public class FragmentB : Fragment
	{
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View sample = inflater.Inflate(Resource.Layout.samplefragment, container, false);
			TextView text = sample.FindViewById<TextView>(Resource.Id.sampletext);
			text.Text = "Sentence fragment.";
			text.SetTextColor(Android.Graphics.Color.Blue);

			return sample;
		}
	}
}
