/*
 * Keeps the window size mode (default, doubled or full screen) and publishes it, and whether the
 * display fits double size, as reactive values. Setting a mode calls Screen.SetResolution with the
 * base size of 1064 by 552 or its double. Update, called each frame by its owner, derives the mode
 * again from the actual screen so manual full-screen switches are picked up. It skips the frame in
 * which a size was just set, and LateUpdate clears that frame flag.
 */
using System;
using UnityEngine;
using UniRx;

/// <summary>ゲーム内画面情報</summary> 
public class ScreenData
{
	private readonly ReactiveProperty<ScreenSizeType>	m_ScreenSizeType = new ReactiveProperty<ScreenSizeType>();
	public ScreenSizeType ScreenSizeType { get { return m_ScreenSizeType.Value; } } 
	public IObservable<ScreenSizeType> OnChangeScreenSizeType { get { return m_ScreenSizeType; } }

	private readonly ReactiveProperty<bool>	m_Enable2X = new ReactiveProperty<bool>();
	public IObservable<bool> OnEnable2X { get { return m_Enable2X;} } 

	public float DisplayWidth
	{
		get
		{
			// On Windows the current resolution is used; other platforms read the main display's
			// system size.
			var platform = Application.platform;
			if( platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor )
			{
				return Screen.currentResolution.width;
			}
			return Display.main.systemWidth;
		}
	}
	public float DisplayHeight
	{
		get
		{
			var platform = Application.platform;
			if( platform == RuntimePlatform.WindowsPlayer || platform == RuntimePlatform.WindowsEditor )
			{
				return Screen.currentResolution.height;
			}
			return Display.main.systemHeight;
		}
	}

	private bool	m_IsChangeFrame = false;

	public ScreenData( ScreenSizeType screenSizeType ) 
	{
		_SetScreenSize( screenSizeType);
	}
	
	public void	SetScreenSize( ScreenSizeType screenSizeType )
	{
		// Ignored when the mode is unchanged; the doubled-size availability is refreshed before
		// the new size is applied.
		if( screenSizeType == ScreenSizeType )
		{
			return;
		}
		m_Enable2X.Value = IsEnableScale( 2 );
		_SetScreenSize( screenSizeType );
	}

	private void _SetScreenSize( ScreenSizeType screenSizeType )
	{
		// Makes Update skip this frame, so the size check does not run in the same frame as the
		// resolution change.
		m_IsChangeFrame = true;
		switch( screenSizeType )
		{
			case ScreenSizeType.Default:
			{	// 基本サイズ
				Screen.fullScreen = false;
				Screen.SetResolution( 1064, 552, false );

				break;
			}
			case ScreenSizeType.X2:
			{	// 2倍サイズ
			    Screen.fullScreen = false;
				Screen.SetResolution( 2128, 1104, false );

				break;
			}
			case ScreenSizeType.FullScreen:
				// Full screen uses the doubled resolution when the display is at least 2128 by
				// 1104, else the base size.
				if( IsEnableScale( 2 ) )
				{
					// ディスプレイサイズが2倍サイズの場合は2倍を表示
					Screen.SetResolution( 2128, 1104, true );
				}
				else
				{
					// フルスクリーン
					Screen.SetResolution( 1064, 552, true );
				}
				break;
		}
		// Set after the resolution call, so subscribers hear of the new mode once the change has
		// been requested.
		m_ScreenSizeType.Value = screenSizeType;
	}

	// Update is called once per frame
	public void Update()
	{
		// 同時フレームの実行時にやってしまうため、
		// 次フレームで実施する
		if( m_IsChangeFrame )
		{
			return;
		}

		m_Enable2X.Value = IsEnableScale( 2 );

		SizeCheck();
	}

	public void LateUpdate()
	{
		m_IsChangeFrame = false;
	}

	/// <summary>
	/// ゲーム画面サイズをチェック
	/// フルスクリーンに切り替わったときのため、定期的に確認する
	/// </summary>
	private void SizeCheck()
	{
		bool isChange = false;

		// 解像度に合わせる
		var screenType = ScreenSizeType.Default;
		// Width 2128 gives X2; a window filling the display in either dimension falls back to
		// Default; full screen overrides both. A 2128-wide window on a 1920-wide display therefore
		// becomes Default.
		if( 2128 == Screen.width )
		{
			screenType = ScreenSizeType.X2;
		}
		if( (DisplayWidth <= Screen.width ) || 
			(DisplayHeight <= Screen.height ) )
		{
			
			screenType = ScreenSizeType.Default;
		}
		if( Screen.fullScreen )
		{
			screenType = ScreenSizeType.FullScreen;
		}
		if( this.ScreenSizeType != screenType )
		{
			isChange = true;
		}

		if( isChange )
		{
			// The size is applied again only when the derived mode differs from the stored one.
			_SetScreenSize( screenType );
		}
	}

	/// <summary>
	/// True when the display is at least 1064*scale by 552*scale, which for scale 2 means 2128 by
	/// 1104.
	/// </summary>
	private bool IsEnableScale( int scale )
	{
		if( DisplayWidth < 1064 * scale )
		{
			return false;
		}
		if( DisplayHeight < 552 * scale )
		{
			return false;
		}
		return true;
	}

	private bool IsScaledScreenSize( int scale )
	{
		if( 1064 * scale != Screen.width )
		{
			return false;
		}
		if( 552 * scale != Screen.height )
		{
			return false;
		}
		return true;
	}
}
