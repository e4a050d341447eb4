// Strongly-typed access to Properties/Resources.resx, in the form the resource designer
// generates it: one Bitmap property per image (blank placeholders, see tools/MakePlaceholders.cs).
namespace ElbeVel.Properties
{
	internal class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					resourceMan = new System.Resources.ResourceManager("ElbeVel.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static System.Drawing.Bitmap EditInformationHS
		{
			get
			{
				object obj = ResourceManager.GetObject("EditInformationHS");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap p3oEnetres
		{
			get
			{
				object obj = ResourceManager.GetObject("p3oEnetres");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap PublishToWebHS
		{
			get
			{
				object obj = ResourceManager.GetObject("PublishToWebHS");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap disconnect2
		{
			get
			{
				object obj = ResourceManager.GetObject("disconnect2");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap FullScreen
		{
			get
			{
				object obj = ResourceManager.GetObject("FullScreen");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap garbebex
		{
			get
			{
				object obj = ResourceManager.GetObject("garbebex");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap EnvelopeHS
		{
			get
			{
				object obj = ResourceManager.GetObject("EnvelopeHS");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap FillUpHS
		{
			get
			{
				object obj = ResourceManager.GetObject("FillUpHS");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap FillDownHS
		{
			get
			{
				object obj = ResourceManager.GetObject("FillDownHS");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap ngicon_16
		{
			get
			{
				object obj = ResourceManager.GetObject("ngicon_16");
				return ((System.Drawing.Bitmap)(obj));
			}
		}

		internal static System.Drawing.Bitmap error
		{
			get
			{
				object obj = ResourceManager.GetObject("error");
				return ((System.Drawing.Bitmap)(obj));
			}
		}
	}
}
