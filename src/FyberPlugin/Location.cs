/*
 * Holds a longitude and latitude as two separately settable doubles.
 */
namespace FyberPlugin
{
	public class Location
	{
		public Location ()
		{
		}

		public double Long {
			get;
			set;
		}

		public double Lat {
			get;
			set;
		}

	}
}
