// Part of the PerpetuumSoft Reporting stand-in (the library's rendering engine): lays a template's
// controls out on pages, filling data paths from the report manager's data sources, repeating data
// bands over collections and breaking onto new pages where content passes the bottom margin.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using PerpetuumSoft.Reporting.Components;
using PerpetuumSoft.Reporting.DOM;
using PerpetuumSoft.Reporting.Export.Pdf;
using PerpetuumSoft.Reporting.Rendering.Text;

namespace PerpetuumSoft.Reporting.Rendering
{
	internal class ReportRenderer
	{
		private const double Epsilon = 0.01;

		private readonly ReportManager manager;
		private readonly Document template;
		private readonly IRenderSite site;
		private readonly ParameterCollection parameters = new ParameterCollection();
		private readonly Dictionary<string, object> variables = new Dictionary<string, object>();
		private readonly List<KeyValuePair<string, object>> scope = new List<KeyValuePair<string, object>>();
		private readonly List<KeyValuePair<Page, Page>> outputPages = new List<KeyValuePair<Page, Page>>();
		private bool cancelled;

		/// <summary>
		/// Renders running on this thread; a sub-report rendered inside another render does not
		/// start or end the site's progress again.
		/// </summary>
		[ThreadStatic]
		private static int depth;

		public ReportRenderer(ReportManager manager, Document template, IRenderSite site)
		{
			this.manager = manager;
			this.template = template;
			this.site = site;
		}

		public Document Render()
		{
			bool outermost = depth++ == 0;
			if (site != null)
			{
				site.CancelRender += OnCancelRender;
				if (outermost)
				{
					site.ProgressStart();
				}
			}
			try
			{
				foreach (Parameter parameter in template.Parameters)
				{
					parameters.Add(parameter.Clone());
				}
				manager.OnGetReportParameter(new GetReportParameterEventArgs(parameters));
				var output = new Document { Name = template.Name, IsRendered = true, StyleSheet = template.StyleSheet };
				foreach (Parameter parameter in parameters)
				{
					output.Parameters.Add(parameter.Clone());
				}
				foreach (Page page in template.Pages)
				{
					if (site != null)
					{
						site.ShowProgress("Rendering", template.Name + " " + page.Name);
					}
					RenderPage(page);
					if (cancelled)
					{
						break;
					}
				}
				AddHeadersAndFooters();
				foreach (var pair in outputPages)
				{
					output.Pages.Add(pair.Value);
				}
				if (cancelled && site != null)
				{
					site.NotifyCancelRendering();
				}
				if (site != null)
				{
					site.DocumentCompleted(output);
				}
				return output;
			}
			finally
			{
				depth--;
				if (site != null)
				{
					if (outermost)
					{
						site.ProgressEnd();
					}
					site.CancelRender -= OnCancelRender;
				}
			}
		}

		private void OnCancelRender(object sender, EventArgs e)
		{
			cancelled = true;
		}

		#region Names

		private object Root(string name)
		{
			for (int i = scope.Count - 1; i >= 0; i--)
			{
				if (scope[i].Key == name)
				{
					return scope[i].Value;
				}
			}
			object value;
			if (variables.TryGetValue(name, out value))
			{
				return value;
			}
			foreach (var variable in template.Variables)
			{
				if (variable.Key == name)
				{
					// Evaluated on first use; a variable that refers to itself sees null.
					variables[name] = null;
					value = DataPath.Evaluate(variable.Value, Root);
					variables[name] = value;
					return value;
				}
			}
			Parameter parameter = parameters[name];
			if (parameter != null)
			{
				return parameter.GetValue();
			}
			if (manager.DataSources.TryGetValue(name, out value))
			{
				return value;
			}
			throw new DataPathException("Unknown name '" + name + "' in report " + template.Name + ".");
		}

		private object Evaluate(string path)
		{
			return Guard(() => DataPath.Evaluate(path, Root));
		}

		private string Fill(string text)
		{
			return Guard(() => DataPath.Fill(text, Root, Guard)) as string ?? string.Empty;
		}

		/// <summary>
		/// A template error goes to the site's ShowError, a failing data object to HandleException;
		/// the item is left empty when the site lets rendering go on.
		/// </summary>
		private object Guard(Func<object> evaluate)
		{
			try
			{
				return evaluate();
			}
			catch (Exception e)
			{
				if (site == null)
				{
					throw;
				}
				if (e is DataPathException)
				{
					site.ShowError(e);
				}
				else
				{
					site.HandleException(e);
				}
				if (!site.HandleRenderingException(e))
				{
					throw;
				}
				return null;
			}
		}

		private bool IsVisible(ReportControl control)
		{
			return string.IsNullOrEmpty(control.Visible) || DataPath.IsTrue(Evaluate(control.Visible));
		}

		private Style EffectiveStyle(ReportControl control)
		{
			var style = new Style();
			if (template.StyleSheet != null)
			{
				style.Merge(template.StyleSheet[control.StyleName]);
			}
			style.Apply(Fill(control.GenerateScript));
			return style;
		}

		#endregion

		#region Flow layout

		/// <summary>
		/// Where controls go: one page region (breaks onto new pages) or a block (grows without end).
		/// </summary>
		private abstract class Region
		{
			public abstract double ContentTop { get; }

			public abstract double ContentBottom { get; }

			public abstract int NextPage(int pageIndex);

			public abstract void Place(int pageIndex, double left, double top, IEnumerable<ReportControl> controls);
		}

		private class PageRegion : Region
		{
			private readonly ReportRenderer renderer;
			private readonly Page templatePage;
			private readonly double contentTop;
			private readonly double contentBottom;
			public readonly List<Page> Pages = new List<Page>();

			public PageRegion(ReportRenderer renderer, Page templatePage, double contentTop, double contentBottom)
			{
				this.renderer = renderer;
				this.templatePage = templatePage;
				this.contentTop = contentTop;
				this.contentBottom = contentBottom;
				NextPage(-1);
			}

			public override double ContentTop
			{
				get { return contentTop; }
			}

			public override double ContentBottom
			{
				get { return contentBottom; }
			}

			public override int NextPage(int pageIndex)
			{
				if (pageIndex + 1 >= Pages.Count)
				{
					var page = new Page { Name = templatePage.Name, Width = templatePage.Width, Height = templatePage.Height, MarginTop = templatePage.MarginTop, MarginBottom = templatePage.MarginBottom };
					Pages.Add(page);
					renderer.outputPages.Add(new KeyValuePair<Page, Page>(templatePage, page));
				}
				return pageIndex + 1;
			}

			public override void Place(int pageIndex, double left, double top, IEnumerable<ReportControl> controls)
			{
				foreach (ReportControl control in controls)
				{
					control.Left += left;
					control.Top += top;
					Pages[pageIndex].Controls.Add(control);
				}
			}
		}

		private class BlockRegion : Region
		{
			public readonly List<ReportControl> Controls = new List<ReportControl>();

			public override double ContentTop
			{
				get { return 0; }
			}

			public override double ContentBottom
			{
				get { return double.MaxValue; }
			}

			public override int NextPage(int pageIndex)
			{
				return pageIndex;
			}

			public override void Place(int pageIndex, double left, double top, IEnumerable<ReportControl> controls)
			{
				foreach (ReportControl control in controls)
				{
					control.Left += left;
					control.Top += top;
					Controls.Add(control);
				}
			}

			public double Extent
			{
				get { return Controls.Count == 0 ? 0 : Controls.Max(c => c.Top + c.Height); }
			}
		}

		/// <summary>
		/// A control's output, relative to the control's own left and top, and its actual height.
		/// </summary>
		private class Block
		{
			public readonly List<ReportControl> Controls = new List<ReportControl>();
			public double Height;
		}

		/// <summary>
		/// After a control (template bottom TemplateBottom, from Left to Right) was placed, the
		/// controls below it move by Delta on page PageIndex.
		/// </summary>
		private struct Shift
		{
			public double TemplateBottom;
			public double Left;
			public double Right;
			public int PageIndex;
			public double Delta;
		}

		private void RenderPage(Page page)
		{
			PageHeader header = page.Controls.OfType<PageHeader>().FirstOrDefault();
			PageFooter footer = page.Controls.OfType<PageFooter>().FirstOrDefault();
			double contentTop = page.MarginTop + (header != null ? header.Height : 0);
			double contentBottom = page.Height - page.MarginBottom - (footer != null ? footer.Height : 0);
			var region = new PageRegion(this, page, contentTop, contentBottom);
			Flow(page.Controls.Where(c => !(c is PageHeader) && !(c is PageFooter)), region);
		}

		/// <summary>
		/// Places the controls in order of their Top; each control keeps its distance to the
		/// controls above it, moving down as they grow and onto a new page when it does not fit.
		/// </summary>
		private void Flow(IEnumerable<ReportControl> controls, Region region)
		{
			var shifts = new List<Shift>();
			foreach (ReportControl control in controls.OrderBy(c => c.Top).ToList())
			{
				if (cancelled)
				{
					return;
				}
				// A control moves with the lowest of the placed controls above it that share some of
				// its width; one below none of them moves with all placed controls above it.
				List<Shift> above = shifts.Where(s => s.TemplateBottom <= control.Top + Epsilon).ToList();
				List<Shift> overlapping = above.Where(s => s.Left < control.Left + control.Width - Epsilon && control.Left < s.Right - Epsilon).ToList();
				if (overlapping.Count > 0)
				{
					above = overlapping;
				}
				int pageIndex = above.Count == 0 ? 0 : above.Max(s => s.PageIndex);
				double delta = above.Count == 0 ? 0 : above.Where(s => s.PageIndex == pageIndex).Max(s => s.Delta);
				if (!IsVisible(control))
				{
					// A hidden control gives up its height to the controls below it.
					shifts.Add(new Shift { TemplateBottom = control.Top + control.Height, Left = control.Left, Right = control.Left + control.Width, PageIndex = pageIndex, Delta = delta - control.Height });
					continue;
				}
				double top = control.Top + delta;
				var band = control as DataBand;
				if (band != null)
				{
					double end = FlowBand(band, region, ref pageIndex, top);
					double templateHeight = (band.Header != null ? band.Header.Height : 0) + band.Height;
					shifts.Add(new Shift { TemplateBottom = control.Top + templateHeight, Left = control.Left, Right = control.Left + control.Width, PageIndex = pageIndex, Delta = end - (control.Top + templateHeight) });
					continue;
				}
				Block block = Generate(control);
				if (top + block.Height > region.ContentBottom + Epsilon && top > region.ContentTop + Epsilon)
				{
					pageIndex = region.NextPage(pageIndex);
					top = region.ContentTop;
				}
				region.Place(pageIndex, control.Left, top, block.Controls);
				shifts.Add(new Shift { TemplateBottom = control.Top + control.Height, Left = control.Left, Right = control.Left + control.Width, PageIndex = pageIndex, Delta = top + block.Height - (control.Top + control.Height) });
			}
		}

		/// <summary>
		/// Repeats the band's row for each object of its data source; returns where the last row ends.
		/// </summary>
		private double FlowBand(DataBand band, Region region, ref int pageIndex, double top)
		{
			object source = Evaluate(band.DataSource);
			var items = source as IEnumerable;
			double headerHeight = band.Header != null ? band.Header.Height : 0;
			if (top + headerHeight + band.Height > region.ContentBottom + Epsilon && top > region.ContentTop + Epsilon)
			{
				pageIndex = region.NextPage(pageIndex);
				top = region.ContentTop;
			}
			top = PlaceBandHeader(band, region, pageIndex, top);
			if (items == null || source is string)
			{
				return top;
			}
			int row = 0;
			foreach (object item in items)
			{
				if (cancelled)
				{
					break;
				}
				scope.Add(new KeyValuePair<string, object>(band.Name ?? "item", item));
				scope.Add(new KeyValuePair<string, object>("row", ++row));
				try
				{
					Block block = GenerateChildren(band, band.Height);
					if (top + block.Height > region.ContentBottom + Epsilon && top > region.ContentTop + Epsilon)
					{
						pageIndex = region.NextPage(pageIndex);
						top = PlaceBandHeader(band, region, pageIndex, region.ContentTop);
					}
					region.Place(pageIndex, band.Left, top, block.Controls);
					top += block.Height;
				}
				finally
				{
					scope.RemoveRange(scope.Count - 2, 2);
				}
			}
			return top;
		}

		private double PlaceBandHeader(DataBand band, Region region, int pageIndex, double top)
		{
			if (band.Header == null)
			{
				return top;
			}
			Block header = GenerateChildren(band.Header, band.Header.Height);
			region.Place(pageIndex, band.Left, top, header.Controls);
			return top + header.Height;
		}

		/// <summary>
		/// Lays the children of a container out in a block of at least minimumHeight, with the
		/// container's own box (border, background) beneath them.
		/// </summary>
		private Block GenerateChildren(ReportControl container, double minimumHeight)
		{
			var region = new BlockRegion();
			Flow(container.Controls, region);
			var block = new Block { Height = Math.Max(minimumHeight, region.Extent) };
			Style style = EffectiveStyle(container);
			if (style.Border > 0 || style.BackColor != null)
			{
				block.Controls.Add(new Box { Name = container.Name, Width = container.Width, Height = block.Height, GenerateScript = style.ToString() });
			}
			block.Controls.AddRange(region.Controls);
			return block;
		}

		private Block Generate(ReportControl control)
		{
			var block = new Block { Height = control.Height };
			Style style;
			var textBox = control as TextBox;
			if (textBox != null)
			{
				string text = Fill(textBox.Text);
				if (textBox.Markup)
				{
					text = TextLayout.PlainFromMarkup(text);
				}
				style = EffectiveStyle(control);
				if (textBox.Fit)
				{
					int lines = TextLayout.Wrap(text, s => ReportFontResolver.Measure(s, style), control.Width - 2 * style.Padding).Count;
					block.Height = lines == 0 ? 0 : lines * TextLayout.LineHeight(style.FontSize) + 2 * style.Padding;
				}
				if (block.Height > 0)
				{
					block.Controls.Add(new TextBox { Name = control.Name, Width = control.Width, Height = block.Height, Text = text, GenerateScript = style.ToString() });
				}
				return block;
			}
			var picture = control as Picture;
			if (picture != null)
			{
				Image image = picture.Image ?? ToImage(Evaluate(picture.Value));
				if (image != null)
				{
					block.Controls.Add(new Picture { Name = control.Name, Width = control.Width, Height = control.Height, Image = image, GenerateScript = EffectiveStyle(control).ToString() });
				}
				return block;
			}
			if (control is Line || control is Box)
			{
				ReportControl copy = control is Line ? (ReportControl) new Line() : new Box();
				copy.Name = control.Name;
				copy.Width = control.Width;
				copy.Height = control.Height;
				copy.GenerateScript = EffectiveStyle(control).ToString();
				block.Controls.Add(copy);
				return block;
			}
			var subReport = control as SubReport;
			if (subReport != null)
			{
				Document rendered = RenderSubReport(subReport);
				if (rendered != null && rendered.Pages.Count > 0)
				{
					foreach (ReportControl child in rendered.Pages[0].Controls.ToList())
					{
						block.Controls.Add(child);
						block.Height = Math.Max(block.Height, child.Top + child.Height);
					}
				}
				return block;
			}
			return GenerateChildren(control, control.Height);
		}

		private Document RenderSubReport(SubReport subReport)
		{
			Document document;
			if (!string.IsNullOrEmpty(subReport.TemplateName))
			{
				document = manager.OnResolveSubReport(subReport.TemplateName);
				if (document == null)
				{
					Guard(() => { throw new DataPathException("No template for sub-report " + subReport.TemplateName + "."); });
					return null;
				}
			}
			else
			{
				document = Evaluate(subReport.Value) as Document;
			}
			if (document == null || document.IsRendered)
			{
				return document;
			}
			return new ReportRenderer(manager, document, site).Render();
		}

		private static Image ToImage(object value)
		{
			var image = value as Image;
			if (image != null)
			{
				return image;
			}
			var bytes = value as byte[];
			return bytes != null && bytes.Length > 0 ? Image.FromStream(new MemoryStream(bytes)) : null;
		}

		#endregion

		/// <summary>
		/// Page headers and footers go on every page once the page count is known ({page}, {pages}).
		/// </summary>
		private void AddHeadersAndFooters()
		{
			for (int i = 0; i < outputPages.Count; i++)
			{
				Page templatePage = outputPages[i].Key;
				Page page = outputPages[i].Value;
				scope.Add(new KeyValuePair<string, object>("page", i + 1));
				scope.Add(new KeyValuePair<string, object>("pages", outputPages.Count));
				try
				{
					foreach (ReportControl control in templatePage.Controls)
					{
						if (!(control is PageHeader || control is PageFooter) || !IsVisible(control))
						{
							continue;
						}
						double top = control is PageHeader ? templatePage.MarginTop : templatePage.Height - templatePage.MarginBottom - control.Height;
						foreach (ReportControl child in GenerateChildren(control, control.Height).Controls)
						{
							child.Left += control.Left;
							child.Top += top;
							page.Controls.Add(child);
						}
					}
				}
				finally
				{
					scope.RemoveRange(scope.Count - 2, 2);
				}
			}
		}
	}
}
