/*
 * Describes one XAML template file for an application and builds the WPF objects that use it. Each
 * object is built from the one before it: Source from ID, then Dictionary, then TemplateSelector,
 * then Style, and ViewTemplate also uses ViewType. AddResourcesToOwner publishes them in the
 * owning application's resources.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.IO;

namespace AlviVik.XAMLUtilities
{
	public class StyleEntry:BaseOwnedObject<ApplicationBase>, IDataItem
	{
		#region Property ViewType
		private Type _ViewType;
		public static PropertyUpdatePropertyData ViewTypeProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "ViewType");
		public Type ViewType
		{
			get { return ViewTypeProperty.GetPropertyValue(this, ref _ViewType); }
			set { ViewTypeProperty.UpdatePropertyValue(this, ref _ViewType, value); }
		}
		#endregion

		#region Property Source
		private Uri _Source;
		public static PropertyUpdatePropertyData SourceProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "Source");
		[Lazy]
		public Uri Source
		{
			get { return SourceProperty.GetPropertyValue(this, ref _Source); }
			set { SourceProperty.UpdatePropertyValue(this, ref _Source, value); }
		}
		/// <summary>
		/// For example, ID "Hero" with TemplatesDirectory "Templates" gives the relative URI
		/// "Templates\Hero.xaml". Without a directory it gives "Hero.xaml".
		/// </summary>
		protected Uri CreateSource()
		{
			string resolvedPath=Path.ChangeExtension(ID, ".xaml");
			if(Owner.TemplatesDirectory!=null)
				resolvedPath=Path.Combine(Owner.TemplatesDirectory, resolvedPath);
			return new Uri(resolvedPath, UriKind.Relative);
		}
		#endregion

		#region Property ID
		private string _ID;
		public static PropertyUpdatePropertyData IDProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "ID");
		public string ID
		{
			get { return IDProperty.GetPropertyValue<string>(this, ref _ID); }
			set { IDProperty.UpdatePropertyValue(this, ref _ID, value); }
		}
		#endregion

		#region Property Dictionary
		private ResourceDictionary _Dictionary;
		public static PropertyUpdatePropertyData DictionaryProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "Dictionary");
		[Lazy]
		public ResourceDictionary Dictionary
		{
			get { return DictionaryProperty.GetPropertyValue(this, ref _Dictionary); }
			set { DictionaryProperty.UpdatePropertyValue(this, ref _Dictionary, value); }
		}
		protected ResourceDictionary CreateDictionary()
		{
			return new ResourceDictionary { Source=Source };
		}
		#endregion

		#region Property TemplateSelector
		private DataTemplateSelector _TemplateSelector;
		public static PropertyUpdatePropertyData TemplateSelectorProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "TemplateSelector");
		[Lazy]
		public DataTemplateSelector TemplateSelector
		{
			get { return TemplateSelectorProperty.GetPropertyValue(this, ref _TemplateSelector); }
			set { TemplateSelectorProperty.UpdatePropertyValue(this, ref _TemplateSelector, value); }
		}
		protected DataTemplateSelector CreateTemplateSelector()
		{
			return new DictionaryTemplateSelector { Dictionary=Dictionary };
		}
		#endregion

		#region Property Style
		private Style _Style;
		public static PropertyUpdatePropertyData StyleProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "Style");
		[Lazy]
		public Style Style
		{
			get { return StyleProperty.GetPropertyValue(this, ref _Style); }
			set { StyleProperty.UpdatePropertyValue(this, ref _Style, value); }
		}
		/// <summary>
		/// The style makes a ContentPresenter pick its content template through this entry's
		/// selector.
		/// </summary>
		protected Style CreateStyle()
		{
			return new Style { Setters = { new Setter(ContentPresenter.ContentTemplateSelectorProperty, TemplateSelector) } };
		}
		#endregion

		#region Property ViewTemplate
		private DataTemplate _ViewTemplate;
		public static PropertyUpdatePropertyData ViewTemplateProperty=PropertyUpdateData.GetPropertyUpdateData(typeof(StyleEntry), "ViewTemplate");
		[Lazy]
		public DataTemplate ViewTemplate
		{
			get { return ViewTemplateProperty.GetPropertyValue(this, ref _ViewTemplate); }
			set { ViewTemplateProperty.UpdatePropertyValue(this, ref _ViewTemplate, value); }
		}
		/// <summary>
		/// The template shows a ViewType object's Model property in a ContentPresenter that carries
		/// this entry's Style.
		/// </summary>
		protected DataTemplate CreateViewTemplate()
		{
			DataTemplate template=new DataTemplate(ViewType);
			template.VisualTree=new FrameworkElementFactory(typeof(ContentPresenter));
			template.VisualTree.SetBinding(ContentPresenter.ContentProperty, new Binding("Model"));
			template.VisualTree.SetValue(ContentPresenter.StyleProperty, Style);

			return template;
		}
		#endregion

		/// <summary>
		/// Resources go under ID plus "TemplateSelector" and ID plus "Style". A view template keyed
		/// by ViewType is added only when ViewType is set.
		/// </summary>
		public void AddResourcesToOwner()
		{
			Owner.Resources.Add(ID+"TemplateSelector", TemplateSelector);
			Owner.Resources.Add(ID+"Style", Style);
			if(ViewType!=null)
				Owner.Resources.Add(new DataTemplateKey(ViewType), ViewTemplate);
		}

		public StyleEntry() { }
	}
}
