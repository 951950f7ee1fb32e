/*
 * A Bratazo event that carries a status string.
 */
using System;

namespace SeldeVik
{
	public class UserEvent : BratazoEvent
	{

		public String status;

		public UserEvent ()
		{


		}
	}
}
