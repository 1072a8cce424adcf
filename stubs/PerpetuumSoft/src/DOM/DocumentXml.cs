// Part of the PerpetuumSoft Reporting stand-in: reads and writes a Document in the stand-in's plain
// XML form (the stand-in for the library's .rst serialization), see README.md.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Xml;

namespace PerpetuumSoft.Reporting.DOM
{
	internal static class DocumentXml
	{
		public static Document Read(string xml)
		{
			var xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(xml);
			XmlElement root = xmlDocument.DocumentElement;
			if (root.Name != "report")
			{
				throw new FormatException("A report document starts with <report>, not <" + root.Name + ">.");
			}
			var document = new Document { Name = Attr(root, "name"), IsRendered = Attr(root, "rendered") == "true" };
			foreach (XmlElement element in root.ChildNodes.OfElements())
			{
				switch (element.Name)
				{
					case "parameters":
						foreach (XmlElement p in element.ChildNodes.OfElements())
						{
							document.Parameters.Add(new Parameter { Name = Attr(p, "name"), ParameterType = Attr(p, "type") ?? typeof(string).FullName, Value = Attr(p, "value") });
						}
						break;
					case "styles":
						foreach (XmlElement s in element.ChildNodes.OfElements())
						{
							var style = new Style { Name = Attr(s, "name") };
							foreach (XmlAttribute attribute in s.Attributes)
							{
								if (attribute.Name != "name")
								{
									style[attribute.Name] = attribute.Value;
								}
							}
							document.StyleSheet.Add(style);
						}
						break;
					case "variables":
						foreach (XmlElement v in element.ChildNodes.OfElements())
						{
							document.Variables.Add(new System.Collections.Generic.KeyValuePair<string, string>(Attr(v, "name"), Attr(v, "value")));
						}
						break;
					case "page":
						document.Pages.Add((Page) ReadControl(element));
						break;
					default:
						throw new FormatException("Unknown report element <" + element.Name + ">.");
				}
			}
			return document;
		}

		private static ReportControl ReadControl(XmlElement element)
		{
			ReportControl control;
			switch (element.Name)
			{
				case "page":
					var page = new Page();
					page.MarginTop = Number(element, "margin-top", page.MarginTop);
					page.MarginBottom = Number(element, "margin-bottom", page.MarginBottom);
					page.Width = page.Height = 0;
					control = page;
					break;
				case "text":
					control = new TextBox { Text = Attr(element, "text") ?? string.Empty, Fit = Attr(element, "fit") == "true", Markup = Attr(element, "markup") == "true" };
					break;
				case "picture":
					var picture = new Picture { Value = Attr(element, "value") };
					string data = Attr(element, "data");
					if (!string.IsNullOrEmpty(data))
					{
						picture.Image = Image.FromStream(new MemoryStream(Convert.FromBase64String(data)));
					}
					control = picture;
					break;
				case "line":
					control = new Line();
					break;
				case "box":
					control = new Box();
					break;
				case "panel":
					control = new Panel();
					break;
				case "pageheader":
					control = new PageHeader();
					break;
				case "pagefooter":
					control = new PageFooter();
					break;
				case "band":
					control = new DataBand { DataSource = Attr(element, "source") };
					break;
				case "subreport":
					control = new SubReport { TemplateName = Attr(element, "template"), Value = Attr(element, "value") };
					break;
				default:
					throw new FormatException("Unknown report control <" + element.Name + ">.");
			}
			control.Name = Attr(element, "name");
			control.Left = Number(element, "left", 0);
			control.Top = Number(element, "top", 0);
			control.Width = Number(element, "width", control.Width);
			control.Height = Number(element, "height", control.Height);
			control.StyleName = Attr(element, "style");
			control.Visible = Attr(element, "visible");
			control.GenerateScript = Attr(element, "script");
			if (control is Page && control.Width == 0)
			{
				control.Width = 210;
			}
			if (control is Page && control.Height == 0)
			{
				control.Height = 297;
			}
			foreach (XmlElement child in element.ChildNodes.OfElements())
			{
				if (child.Name == "header" && control is DataBand)
				{
					var header = new Panel { Height = Number(child, "height", 0) };
					foreach (XmlElement headerChild in child.ChildNodes.OfElements())
					{
						header.Controls.Add(ReadControl(headerChild));
					}
					((DataBand) control).Header = header;
				}
				else
				{
					control.Controls.Add(ReadControl(child));
				}
			}
			return control;
		}

		public static string Write(Document document)
		{
			var settings = new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true };
			using (var text = new StringWriter(CultureInfo.InvariantCulture))
			{
				using (XmlWriter writer = XmlWriter.Create(text, settings))
				{
					writer.WriteStartElement("report");
					WriteAttr(writer, "name", document.Name);
					if (document.IsRendered)
					{
						writer.WriteAttributeString("rendered", "true");
					}
					writer.WriteStartElement("parameters");
					foreach (Parameter parameter in document.Parameters)
					{
						writer.WriteStartElement("parameter");
						WriteAttr(writer, "name", parameter.Name);
						WriteAttr(writer, "type", parameter.ParameterType);
						object raw = parameter.RawValue;
						if (raw is string || raw is IConvertible)
						{
							WriteAttr(writer, "value", Convert.ToString(raw, CultureInfo.InvariantCulture));
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					writer.WriteStartElement("styles");
					foreach (Style style in document.StyleSheet.Styles)
					{
						writer.WriteStartElement("style");
						WriteAttr(writer, "name", style.Name);
						foreach (string key in Style.Keys)
						{
							WriteAttr(writer, key, style[key]);
						}
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					writer.WriteStartElement("variables");
					foreach (var variable in document.Variables)
					{
						writer.WriteStartElement("variable");
						WriteAttr(writer, "name", variable.Key);
						WriteAttr(writer, "value", variable.Value);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
					foreach (Page page in document.Pages)
					{
						WriteControl(writer, page, "page");
					}
					writer.WriteEndElement();
				}
				return text.ToString();
			}
		}

		private static void WriteControl(XmlWriter writer, ReportControl control, string elementName)
		{
			writer.WriteStartElement(elementName ?? ElementName(control));
			WriteAttr(writer, "name", control.Name);
			if (!(control is Page))
			{
				WriteAttr(writer, "left", control.Left.ToString(CultureInfo.InvariantCulture));
				WriteAttr(writer, "top", control.Top.ToString(CultureInfo.InvariantCulture));
			}
			WriteAttr(writer, "width", control.Width.ToString(CultureInfo.InvariantCulture));
			WriteAttr(writer, "height", control.Height.ToString(CultureInfo.InvariantCulture));
			WriteAttr(writer, "style", control.StyleName);
			WriteAttr(writer, "visible", control.Visible);
			WriteAttr(writer, "script", control.GenerateScript.Length == 0 ? null : control.GenerateScript);
			var page = control as Page;
			if (page != null)
			{
				WriteAttr(writer, "margin-top", page.MarginTop.ToString(CultureInfo.InvariantCulture));
				WriteAttr(writer, "margin-bottom", page.MarginBottom.ToString(CultureInfo.InvariantCulture));
			}
			var textBox = control as TextBox;
			if (textBox != null)
			{
				WriteAttr(writer, "text", textBox.Text);
				if (textBox.Fit)
				{
					writer.WriteAttributeString("fit", "true");
				}
				if (textBox.Markup)
				{
					writer.WriteAttributeString("markup", "true");
				}
			}
			var picture = control as Picture;
			if (picture != null)
			{
				WriteAttr(writer, "value", picture.Value);
				if (picture.Image != null)
				{
					using (var stream = new MemoryStream())
					{
						picture.Image.Save(stream, ImageFormat.Png);
						writer.WriteAttributeString("data", Convert.ToBase64String(stream.ToArray()));
					}
				}
			}
			var band = control as DataBand;
			if (band != null)
			{
				WriteAttr(writer, "source", band.DataSource);
				if (band.Header != null)
				{
					writer.WriteStartElement("header");
					WriteAttr(writer, "height", band.Header.Height.ToString(CultureInfo.InvariantCulture));
					foreach (ReportControl child in band.Header.Controls)
					{
						WriteControl(writer, child, null);
					}
					writer.WriteEndElement();
				}
			}
			var subReport = control as SubReport;
			if (subReport != null)
			{
				WriteAttr(writer, "template", subReport.TemplateName);
				WriteAttr(writer, "value", subReport.Value);
			}
			foreach (ReportControl child in control.Controls)
			{
				WriteControl(writer, child, null);
			}
			writer.WriteEndElement();
		}

		private static string ElementName(ReportControl control)
		{
			if (control is TextBox) return "text";
			if (control is Picture) return "picture";
			if (control is Line) return "line";
			if (control is Box) return "box";
			if (control is PageHeader) return "pageheader";
			if (control is PageFooter) return "pagefooter";
			if (control is DataBand) return "band";
			if (control is Panel) return "panel";
			if (control is SubReport) return "subreport";
			throw new NotSupportedException(control.GetType().Name);
		}

		private static void WriteAttr(XmlWriter writer, string name, string value)
		{
			if (value != null)
			{
				writer.WriteAttributeString(name, value);
			}
		}

		private static string Attr(XmlElement element, string name)
		{
			return element.HasAttribute(name) ? element.GetAttribute(name) : null;
		}

		private static double Number(XmlElement element, string name, double defaultValue)
		{
			string text = Attr(element, name);
			return text == null ? defaultValue : double.Parse(text, CultureInfo.InvariantCulture);
		}

		private static System.Collections.Generic.IEnumerable<XmlElement> OfElements(this XmlNodeList nodes)
		{
			foreach (XmlNode node in nodes)
			{
				if (node is XmlElement)
				{
					yield return (XmlElement) node;
				}
			}
		}
	}
}
