/*
 * Android activity that lists the bonded Bluetooth devices as name and address lines. When one is
 * tapped, it finishes with Result.Ok and that device's address in the extra named by
 * EXTRA_DEVICE_ADDRESS.
 */
using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Android.Widget;

namespace driverApp
{
	[Activity ( Label = "driverApp" )]
	public class DeviceListActivity : Activity
	{
		public const string EXTRA_DEVICE_ADDRESS = "device_address";

		private List<BluetoothDevice> _devices;

		protected override void OnCreate ( Bundle bundle )
		{
			base.OnCreate ( bundle );

			this.SetContentView ( Resource.Layout.device_list );

			_devices = BluetoothAdapter.DefaultAdapter.BondedDevices.ToList ();
			string[] names = _devices.Select (d => d.Name + "\n" + d.Address).ToArray ();

			ListView pairedListView = FindViewById<ListView> ( Resource.Id.paired_devices );
			pairedListView.Adapter = new ArrayAdapter<string> ( this, Resource.Layout.ListItem, names );
			pairedListView.ItemClick += (object sender, AdapterView.ItemClickEventArgs e) => {
				Intent intent = new Intent ();
				// e.Position can index _devices directly because the adapter's names were built
				// from _devices in the same order.
				intent.PutExtra ( EXTRA_DEVICE_ADDRESS, _devices[e.Position].Address );

				SetResult ( Result.Ok, intent );
				Finish ();
			};
		}
	}
}
