/*
 * Sizes a list header cell's height to fit its name and subtitle labels when they wrap within the
 * parent width. A change to ParentWidth, or to NameLabel's Text, leads to ResizeCellHeight. It
 * measures each visible label through DependencyServiceFactory.AppUtils.MeasureTextSize, adds the
 * stack layout's padding and spacing, and asks the list to re-measure the cell.
 */
using System.ComponentModel;
using Common.DependencyServices;
using Common.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Field.Controls.Cells
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ControlPlanHeaderCell : ViewCell
	{
		public static readonly BindableProperty ParentWidthProperty = BindableProperty.Create(nameof(ParentWidth), typeof(double), typeof(ControlPlanHeaderCell), propertyChanged: ParentWidthChanged);
		public double ParentWidth
		{
			get { return (double)GetValue(ParentWidthProperty); }
			set { SetValue(ParentWidthProperty, value); }
		}

		public ControlPlanHeaderCell()
		{
			InitializeComponent();

			NameLabel.FontSize = Device.GetNamedSize(CalbedexUtil.OnPlatform(NamedSize.Large, NamedSize.Medium, NamedSize.Default), NameLabel);
		}

		void NameLabel_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Setting IsVisible below also raises PropertyChanged, and this check stops those
			// changes from running the handler again.
			if (e.PropertyName != Label.TextProperty.PropertyName) return;

			NameLabel.IsVisible = !string.IsNullOrWhiteSpace(NameLabel.Text);
			// Subtitle visibility is refreshed only here, so a subtitle text change alone does not
			// resize the cell.
			SubtitleLabel.IsVisible = !string.IsNullOrWhiteSpace(SubtitleLabel.Text);
			ResizeCellHeight();
		}

		static void ParentWidthChanged(BindableObject bindable, object oldvalue, object newvalue)
		{
			((ControlPlanHeaderCell)bindable).ResizeCellHeight();
		}

		void ResizeCellHeight()
		{
			// ParentWidth stays 0 until a width is bound, and measuring against a non-positive
			// width would give no usable height.
			if (this.ParentWidth <= 0) return;

			var parentWidth = this.ParentWidth - this.MainStackLayout.Padding.HorizontalThickness;//Width of the parent page minus the padding
			var nameHeight = NameLabel.IsVisible ? DependencyServiceFactory.AppUtils.MeasureTextSize(NameLabel.Text, NameLabel.FontSize, NameLabel.FontAttributes, (float)parentWidth).Height : 0;
			var descriptionHeight = SubtitleLabel.IsVisible ? DependencyServiceFactory.AppUtils.MeasureTextSize(SubtitleLabel.Text, SubtitleLabel.FontSize, SubtitleLabel.FontAttributes, (float)parentWidth).Height : 0;

			// For example, a 24-unit name, a hidden subtitle, 8+8 padding and spacing 2 give a
			// height of 42.
			Height = nameHeight
				+ descriptionHeight
				+ MainStackLayout.Padding.VerticalThickness
				+ MainStackLayout.Spacing;//Add some space for the spacer line
			// Without this call the list keeps the cell's earlier height even after Height is set.
			ForceUpdateSize();
		}
	}
}
