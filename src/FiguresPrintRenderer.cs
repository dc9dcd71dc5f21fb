/*
 * Builds a printable HTML page of reference figures. Each id in the array is loaded as an image
 * and given a captioned table with its description, the test name and the host name. The result is
 * wrapped in the shared page frame and saved.
 */
using GroundSchool.Core.DataModels;
using GroundSchool.Core.Ralrevia;
using System.Text;

namespace GroundSchool.Core
{
	public class FiguresPrintRenderer : PrintRenderer
	{
		private int[] figuresIds;

		public FiguresPrintRenderer(string directory, int[] figuresIds) : base(directory)
		{
			this.figuresIds = figuresIds;
		}
		public override string Render()
		{
			StringBuilder content = new StringBuilder();

			// Figures appear in array order. A repeated id prints its figure again.
			foreach (int id in this.figuresIds)
			{
				GroundSchool.Core.DataModels.Image image = GroundSchool.Core.DataModels.Image.GetById(id);
				// The image source is a file URL or an inline base64 data URI, depending on the
				// base class scheme.
				string imageSrc = this.GetImageSrc(image);
				content.AppendFormat(
					"</p><center><table width ='95%%'><tbody><tr><td align='LEFT'><b>{0}</b></td>" +
					"<td align='RIGHT'><font size='4' face='Arial, Helvetica, sans-serif'>{1} - <nobr>{2}</nobr></font></td></tr>" +
					"<tr align='CENTER'><td colspan='2'><img src='{3}' alt='' border='0'></td></tr></tbody></table></center><p>",
					image.FormattedNameDescription, SessionManager.Current.TestName, Setting.HomeHostName, imageSrc);
			}

			string html = this.WrapBaseContent(content.ToString());

			return this.SaveReport(html);
		}
	}
}
