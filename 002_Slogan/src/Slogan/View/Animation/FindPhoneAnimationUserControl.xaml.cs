using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace Slogan.View.Animation;

public class FindPhoneAnimationUserControl : UserControl, IComponentConnector
{
	internal Grid gridFindPhone;

	internal Viewbox vbOpenBluetooth;

	internal Canvas canvasOpenBluetooth;

	internal Rectangle bg_OpenBluetooth;

	internal Canvas canvasNotificationAndControlCenter;

	internal Viewbox vbWifi;

	internal Canvas canvasWifi;

	internal Canvas canvasBluttooth;

	internal Ellipse touchAnimation1;

	internal Ellipse touchAnimation2;

	internal Image imgControlCenter;

	internal Image imgNotificationPanel;

	internal Viewbox vbScan;

	internal Canvas canvasScan;

	internal Ellipse bg_Scan;

	internal Image img_PC;

	private bool _contentLoaded;

	public FindPhoneAnimationUserControl()
	{
		InitializeComponent();
	}

	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	public void InitializeComponent()
	{
		if (!_contentLoaded)
		{
			_contentLoaded = true;
			Uri resourceLocator = new Uri("/PC Connect;component/view/animation/findphoneanimationusercontrol.xaml", UriKind.Relative);
			Application.LoadComponent(this, resourceLocator);
		}
	}

	[System.Diagnostics.DebuggerNonUserCode]
	[System.CodeDom.Compiler.GeneratedCode("PresentationBuildTasks", "4.0.0.0")]
	[EditorBrowsable(EditorBrowsableState.Never)]
	void IComponentConnector.Connect(int connectionId, object target)
	{
		switch (connectionId)
		{
		case 1:
			gridFindPhone = (Grid)target;
			break;
		case 2:
			vbOpenBluetooth = (Viewbox)target;
			break;
		case 3:
			canvasOpenBluetooth = (Canvas)target;
			break;
		case 4:
			bg_OpenBluetooth = (Rectangle)target;
			break;
		case 5:
			canvasNotificationAndControlCenter = (Canvas)target;
			break;
		case 6:
			vbWifi = (Viewbox)target;
			break;
		case 7:
			canvasWifi = (Canvas)target;
			break;
		case 8:
			canvasBluttooth = (Canvas)target;
			break;
		case 9:
			touchAnimation1 = (Ellipse)target;
			break;
		case 10:
			touchAnimation2 = (Ellipse)target;
			break;
		case 11:
			imgControlCenter = (Image)target;
			break;
		case 12:
			imgNotificationPanel = (Image)target;
			break;
		case 13:
			vbScan = (Viewbox)target;
			break;
		case 14:
			canvasScan = (Canvas)target;
			break;
		case 15:
			bg_Scan = (Ellipse)target;
			break;
		case 16:
			img_PC = (Image)target;
			break;
		default:
			_contentLoaded = true;
			break;
		}
	}
}
