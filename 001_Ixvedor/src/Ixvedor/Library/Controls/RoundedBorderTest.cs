/*
 * Checks a shown RoundedBorder: its UsableArea at a tall and a wide size, then the colours drawn
 * inside, at a corner and along the edge.
 */
namespace Ixvedor.Library.Controls
{
	using System.Drawing;
	using System.Windows.Forms;
	using NUnit.Framework;

	[TestFixture]
	public class RoundedBorderTest
	{
		/// <summary>The rounding is kept off the long sides' ends; the painting fills the inside and leaves the corners.</summary>
		[Test] public void AreaAndPaint()
		{
			using (Form f = new Form())
			{
				RoundedBorder b = new RoundedBorder(Color.Red, Color.Black, Color.White, Color.Black);
				b.Size = new Size(40, 200);
				f.Controls.Add(b);
				f.Show();
				// At 40 by 200 the area is inset 3 across and 8 along the long side: 40 - 2*3 =
				// 34, 200 - 2*8 = 184.
				Assert.AreEqual(new Rectangle(3, 8, 34, 184), b.UsableArea);
				b.Size = new Size(200, 40);
				Assert.AreEqual(new Rectangle(8, 3, 184, 34), b.UsableArea);
				// The bitmap matches the wide size, so pixels map one to one onto the control.
				Bitmap bmp = new Bitmap(200, 40);
				b.DrawToBitmap(bmp, b.ClientRectangle);
				Assert.AreEqual(Color.White.ToArgb(), bmp.GetPixel(100, 20).ToArgb());
				Assert.AreEqual(Color.Red.ToArgb(), bmp.GetPixel(0, 0).ToArgb());
				Assert.AreEqual(Color.Black.ToArgb(), bmp.GetPixel(100, 1).ToArgb());
			}
		}
	}
}
