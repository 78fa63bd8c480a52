/*
 * Gives each row the base ArrayAdapter builds a background picked by its place in the list.
 * GetView lets the base class build or reuse the row and then calls SetBorder, which subclasses
 * that build their own rows can also call.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

namespace DorroTec
{
	/// <summary>
	/// An ArrayAdapter that puts a border around all of the elements
	/// </summary>
	/// <typeparam name="T">The type of data in the ArrayAdapter</typeparam>
	public class BorderedArrayAdapter<T> : ArrayAdapter<T>
	{
		public BorderedArrayAdapter(Context context, int textViewResourceId)
			: base(context, textViewResourceId)
		{
		}

		public BorderedArrayAdapter(Context context, int textViewResourceId, IList<T> objects)
			: base(context, textViewResourceId, objects)
		{
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = base.GetView(position, convertView, parent);
			SetBorder(view, position);
			return view;
		}

		protected void SetBorder(View view, int position)
		{
			// A single item gets the disabled background. With two items, position 0 takes the top
			// and 1 the bottom, so the plain middle background needs three or more.
			if (Count == 1)
			{
				view.SetBackgroundResource(Resource.Drawable.list_background_disabled);
			}
			else if (position == 0)
			{
				view.SetBackgroundResource(Resource.Drawable.list_background_top);
			}
			else if (position == Count - 1)
			{
				view.SetBackgroundResource(Resource.Drawable.list_background_bottom);
			}
			else
			{
				view.SetBackgroundResource(Resource.Drawable.list_background);
			}
		}
	}
}
