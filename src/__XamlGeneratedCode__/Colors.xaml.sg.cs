/*
 * Builds a resource dictionary of named colors and solid brushes. InitializeComponent first asks
 * the hot-reload resource provider for replacement content, and if content comes back it loads the
 * XAML at runtime and returns. Otherwise it creates each color, registers its source position for
 * diagnostics and stores it under its key. It then resolves each brush's color with a
 * static-resource lookup against this same dictionary, so the colors must be stored before the
 * brushes.
 */
using global::System;
using global::System.Collections;
using global::System.Collections.Generic;
using global::System.Collections.ObjectModel;
using global::Microsoft.Maui;
using global::Microsoft.Maui.Controls;
using global::Microsoft.Maui.Controls.Xaml;
using global::Microsoft.Maui.Graphics;
namespace __XamlGeneratedCode__ {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Resources\\Styles\\Colors.xaml")]
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Never)]
    public class __TypeDC31F661AA12721D: global::Microsoft.Maui.Controls.ResourceDictionary {
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        public __TypeDC31F661AA12721D() {
            InitializeComponent();
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent() {
            global::System.Func<global::Microsoft.Maui.Controls.Internals.ResourceLoader.ResourceLoadingQuery, global::Microsoft.Maui.Controls.Internals.ResourceLoader.ResourceLoadingResponse> _provideHandler = global::Microsoft.Maui.Controls.Internals.ResourceLoader.ResourceProvider2;
            global::Microsoft.Maui.Controls.Internals.ResourceLoader.ResourceLoadingResponse? _hotreloadContent = _provideHandler is null ? null : _provideHandler(new global::Microsoft.Maui.Controls.Internals.ResourceLoader.ResourceLoadingQuery {AssemblyName = typeof(__TypeDC31F661AA12721D).Assembly.GetName(), ResourcePath = FindResourcePath(typeof(__TypeDC31F661AA12721D)), Instance = this });
            if (_hotreloadContent?.ResourceContent is not null) {
                InitializeComponentRuntime();
                return;
            }
            global::Microsoft.Maui.Graphics.Color ImplicitColor0 = new global::Microsoft.Maui.Graphics.Color(0.31764707f, 0.16862746f, 0.83137256f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor0, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 8, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor1 = new global::Microsoft.Maui.Graphics.Color(0.6745098f, 0.6f, 0.91764706f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor1, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 9, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor2 = new global::Microsoft.Maui.Graphics.Color(0.14117648f, 0.14117648f, 0.14117648f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor2, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 10, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor3 = new global::Microsoft.Maui.Graphics.Color(0.8745098f, 0.84705883f, 0.96862745f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor3, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 11, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor4 = new global::Microsoft.Maui.Graphics.Color(0.59607846f, 0.5019608f, 0.8980392f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor4, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 12, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor5 = new global::Microsoft.Maui.Graphics.Color(0.16862746f, 0.043137256f, 0.59607846f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor5, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 13, 6);

            global::Microsoft.Maui.Graphics.Color ImplicitColor6 = global::Microsoft.Maui.Graphics.Colors.White;
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor6, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 15, 6);

            global::Microsoft.Maui.Graphics.Color ImplicitColor7 = global::Microsoft.Maui.Graphics.Colors.Black;
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor7, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 16, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor8 = new global::Microsoft.Maui.Graphics.Color(0.8392157f, 0f, 0.6666667f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor8, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 17, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor9 = new global::Microsoft.Maui.Graphics.Color(0.09803922f, 0.023529412f, 0.28627452f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor9, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 18, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor10 = new global::Microsoft.Maui.Graphics.Color(0.12156863f, 0.12156863f, 0.12156863f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor10, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 19, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor11 = new global::Microsoft.Maui.Graphics.Color(0.88235295f, 0.88235295f, 0.88235295f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor11, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 21, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor12 = new global::Microsoft.Maui.Graphics.Color(0.78431374f, 0.78431374f, 0.78431374f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor12, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 22, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor13 = new global::Microsoft.Maui.Graphics.Color(0.6745098f, 0.6745098f, 0.6745098f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor13, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 23, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor14 = new global::Microsoft.Maui.Graphics.Color(0.5686275f, 0.5686275f, 0.5686275f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor14, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 24, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor15 = new global::Microsoft.Maui.Graphics.Color(0.43137255f, 0.43137255f, 0.43137255f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor15, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 25, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor16 = new global::Microsoft.Maui.Graphics.Color(0.2509804f, 0.2509804f, 0.2509804f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor16, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 26, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor17 = new global::Microsoft.Maui.Graphics.Color(0.12941177f, 0.12941177f, 0.12941177f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor17, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 27, 6);
            global::Microsoft.Maui.Graphics.Color ImplicitColor18 = new global::Microsoft.Maui.Graphics.Color(0.078431375f, 0.078431375f, 0.078431375f, 1f);
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitColor18, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 28, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension1 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension1, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 30, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush0 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush0, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 30, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension2 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension2, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 31, 45);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush1 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush1, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 31, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension3 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension3, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 32, 44);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush2 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush2, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 32, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension4 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension4, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 33, 41);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush3 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush3, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 33, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension5 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension5, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 34, 41);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush4 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush4, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 34, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension6 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension6, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 36, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush5 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush5, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 36, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension7 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension7, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 37, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush6 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush6, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 37, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension8 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension8, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 38, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush7 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush7, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 38, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension9 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension9, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 39, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush8 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush8, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 39, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension10 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension10, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 40, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush9 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush9, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 40, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension11 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension11, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 41, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush10 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush10, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 41, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension12 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension12, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 42, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush11 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush11, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 42, 6);
            global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension StaticResourceExtension13 = new global::Microsoft.Maui.Controls.Xaml.StaticResourceExtension();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(StaticResourceExtension13, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 43, 43);
            global::Microsoft.Maui.Controls.SolidColorBrush SolidColorBrush12 = new global::Microsoft.Maui.Controls.SolidColorBrush();
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(SolidColorBrush12, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 43, 6);
            var __ResourceDictionary = this;
            global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(__ResourceDictionary, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 2, 2);
            var namescope = new global::Microsoft.Maui.Controls.Internals.NameScope();
            ((Microsoft.Maui.Controls.Element)SolidColorBrush0).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush1).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush2).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush3).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush4).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush5).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush6).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush7).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush8).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush9).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush10).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush11).transientNamescope = namescope;
            ((Microsoft.Maui.Controls.Element)SolidColorBrush12).transientNamescope = namescope;
            __ResourceDictionary["Primary"] = ImplicitColor0;
            __ResourceDictionary["PrimaryDark"] = ImplicitColor1;
            __ResourceDictionary["PrimaryDarkText"] = ImplicitColor2;
            __ResourceDictionary["Secondary"] = ImplicitColor3;
            __ResourceDictionary["SecondaryDarkText"] = ImplicitColor4;
            __ResourceDictionary["Tertiary"] = ImplicitColor5;
            __ResourceDictionary["White"] = ImplicitColor6;
            __ResourceDictionary["Black"] = ImplicitColor7;
            __ResourceDictionary["Magenta"] = ImplicitColor8;
            __ResourceDictionary["MidnightBlue"] = ImplicitColor9;
            __ResourceDictionary["OffBlack"] = ImplicitColor10;
            __ResourceDictionary["Gray100"] = ImplicitColor11;
            __ResourceDictionary["Gray200"] = ImplicitColor12;
            __ResourceDictionary["Gray300"] = ImplicitColor13;
            __ResourceDictionary["Gray400"] = ImplicitColor14;
            __ResourceDictionary["Gray500"] = ImplicitColor15;
            __ResourceDictionary["Gray600"] = ImplicitColor16;
            __ResourceDictionary["Gray900"] = ImplicitColor17;
            __ResourceDictionary["Gray950"] = ImplicitColor18;
            StaticResourceExtension1.Key = "Primary";
            var xamlValueTargetProvider0 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider0 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush0, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider0.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider0);
            xamlValueTargetProvider0.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider0);
            xamlValueTargetProvider0.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(30, 43)));
            var ImplicitCast14 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension1).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider0);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast14) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast14, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 30, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush0).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast14);
            __ResourceDictionary["PrimaryBrush"] = SolidColorBrush0;
            StaticResourceExtension2.Key = "Secondary";
            var xamlValueTargetProvider1 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider1 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush1, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider1.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider1);
            xamlValueTargetProvider1.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider1);
            xamlValueTargetProvider1.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(31, 45)));
            var ImplicitCast15 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension2).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider1);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast15) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast15, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 31, 45);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush1).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast15);
            __ResourceDictionary["SecondaryBrush"] = SolidColorBrush1;
            StaticResourceExtension3.Key = "Tertiary";
            var xamlValueTargetProvider2 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider2 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush2, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider2.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider2);
            xamlValueTargetProvider2.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider2);
            xamlValueTargetProvider2.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(32, 44)));
            var ImplicitCast16 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension3).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider2);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast16) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast16, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 32, 44);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush2).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast16);
            __ResourceDictionary["TertiaryBrush"] = SolidColorBrush2;
            StaticResourceExtension4.Key = "White";
            var xamlValueTargetProvider3 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider3 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush3, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider3.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider3);
            xamlValueTargetProvider3.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider3);
            xamlValueTargetProvider3.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(33, 41)));
            var ImplicitCast17 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension4).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider3);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast17) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast17, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 33, 41);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush3).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast17);
            __ResourceDictionary["WhiteBrush"] = SolidColorBrush3;
            StaticResourceExtension5.Key = "Black";
            var xamlValueTargetProvider4 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider4 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush4, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider4.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider4);
            xamlValueTargetProvider4.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider4);
            xamlValueTargetProvider4.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(34, 41)));
            var ImplicitCast18 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension5).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider4);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast18) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast18, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 34, 41);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush4).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast18);
            __ResourceDictionary["BlackBrush"] = SolidColorBrush4;
            StaticResourceExtension6.Key = "Gray100";
            var xamlValueTargetProvider5 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider5 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush5, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider5.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider5);
            xamlValueTargetProvider5.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider5);
            xamlValueTargetProvider5.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(36, 43)));
            var ImplicitCast19 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension6).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider5);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast19) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast19, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 36, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush5).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast19);
            __ResourceDictionary["Gray100Brush"] = SolidColorBrush5;
            StaticResourceExtension7.Key = "Gray200";
            var xamlValueTargetProvider6 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider6 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush6, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider6.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider6);
            xamlValueTargetProvider6.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider6);
            xamlValueTargetProvider6.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(37, 43)));
            var ImplicitCast20 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension7).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider6);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast20) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast20, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 37, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush6).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast20);
            __ResourceDictionary["Gray200Brush"] = SolidColorBrush6;
            StaticResourceExtension8.Key = "Gray300";
            var xamlValueTargetProvider7 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider7 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush7, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider7.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider7);
            xamlValueTargetProvider7.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider7);
            xamlValueTargetProvider7.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(38, 43)));
            var ImplicitCast21 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension8).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider7);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast21) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast21, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 38, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush7).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast21);
            __ResourceDictionary["Gray300Brush"] = SolidColorBrush7;
            StaticResourceExtension9.Key = "Gray400";
            var xamlValueTargetProvider8 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider8 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush8, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider8.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider8);
            xamlValueTargetProvider8.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider8);
            xamlValueTargetProvider8.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(39, 43)));
            var ImplicitCast22 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension9).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider8);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast22) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast22, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 39, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush8).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast22);
            __ResourceDictionary["Gray400Brush"] = SolidColorBrush8;
            StaticResourceExtension10.Key = "Gray500";
            var xamlValueTargetProvider9 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider9 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush9, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider9.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider9);
            xamlValueTargetProvider9.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider9);
            xamlValueTargetProvider9.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(40, 43)));
            var ImplicitCast23 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension10).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider9);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast23) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast23, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 40, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush9).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast23);
            __ResourceDictionary["Gray500Brush"] = SolidColorBrush9;
            StaticResourceExtension11.Key = "Gray600";
            var xamlValueTargetProvider10 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider10 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush10, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider10.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider10);
            xamlValueTargetProvider10.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider10);
            xamlValueTargetProvider10.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(41, 43)));
            var ImplicitCast24 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension11).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider10);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast24) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast24, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 41, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush10).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast24);
            __ResourceDictionary["Gray600Brush"] = SolidColorBrush10;
            StaticResourceExtension12.Key = "Gray900";
            var xamlValueTargetProvider11 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider11 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush11, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider11.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider11);
            xamlValueTargetProvider11.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider11);
            xamlValueTargetProvider11.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(42, 43)));
            var ImplicitCast25 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension12).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider11);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast25) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast25, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 42, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush11).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast25);
            __ResourceDictionary["Gray900Brush"] = SolidColorBrush11;
            StaticResourceExtension13.Key = "Gray950";
            var xamlValueTargetProvider12 = new global::Microsoft.Maui.Controls.Xaml.Internals.XamlServiceProvider(__ResourceDictionary);
            var valueTargetProvider12 = new global::Microsoft.Maui.Controls.Xaml.Internals.SimpleValueTargetProvider(new object[] {SolidColorBrush12, __ResourceDictionary}, global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, new global::Microsoft.Maui.Controls.Internals.INameScope[] {namescope}, __ResourceDictionary);
            xamlValueTargetProvider12.Add(typeof(Microsoft.Maui.Controls.Xaml.IReferenceProvider), valueTargetProvider12);
            xamlValueTargetProvider12.Add(typeof(Microsoft.Maui.Controls.Xaml.IProvideValueTarget), valueTargetProvider12);
            xamlValueTargetProvider12.Add(typeof(Microsoft.Maui.Controls.Xaml.IXmlLineInfoProvider), new Microsoft.Maui.Controls.Xaml.Internals.XmlLineInfoProvider((global::System.Xml.IXmlLineInfo)new Microsoft.Maui.Controls.Xaml.XmlLineInfo(43, 43)));
            var ImplicitCast26 = ((global::Microsoft.Maui.Controls.Xaml.IMarkupExtension)StaticResourceExtension13).ProvideValue((global::System.IServiceProvider)xamlValueTargetProvider12);
            if (Microsoft.Maui.VisualDiagnostics.GetSourceInfo(ImplicitCast26) is null) global::Microsoft.Maui.VisualDiagnostics.RegisterSourceInfo(ImplicitCast26, new global::System.Uri("Resources\\Styles\\Colors.xaml;assembly=CryptoGame.Maui", global::System.UriKind.Relative), 43, 43);
            ((global::Microsoft.Maui.Controls.BindableObject)SolidColorBrush12).SetValue(global::Microsoft.Maui.Controls.SolidColorBrush.ColorProperty, ImplicitCast26);
            __ResourceDictionary["Gray950Brush"] = SolidColorBrush12;
        }
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponentRuntime() {
            global::Microsoft.Maui.Controls.Xaml.Extensions.LoadFromXaml(this, typeof(__TypeDC31F661AA12721D));
        }
        /// <summary>
        /// Scans the assembly's XamlResourceId attributes and returns the first Path whose Type
        /// equals the given type, or null when none matches.
        /// </summary>
        internal static string FindResourcePath(global::System.Type type) {
            global::System.Reflection.Assembly assembly = type.Assembly;
            foreach (global::Microsoft.Maui.Controls.Xaml.XamlResourceIdAttribute attribute in global::System.Reflection.CustomAttributeExtensions.GetCustomAttributes<global::Microsoft.Maui.Controls.Xaml.XamlResourceIdAttribute>(assembly)) {
                if (attribute.Type == type) return attribute.Path;
            }
            return null;
        }
    }
}
