using System;
using LanreTec;
using Rewired;
using UnityEngine;

/// <summary>
/// The input module upon which the rest of input is built.
/// Uses Rewired as its backbone.
/// </summary>
[DefaultExecutionOrder( -99 )]
public class InputManager : AModule
{
	public readonly AEvent<bool> OnActiveChanged = new AEvent<bool>();

	public readonly AEvent<bool> OnCameraLockActive = new AEvent<bool>();
	public readonly AEvent<EInputMode> OnInputModeChanged = new AEvent<EInputMode>();
	public readonly AEvent<EInputDevice> OnDeviceChanged = new AEvent<EInputDevice>();
	public readonly AEvent OnCameraChanged = new AEvent();
	public readonly AEvent OnRightStickRelease = new AEvent();

	public readonly AEvent<bool> OnPlaceModeUpdated = new AEvent<bool>();

	public bool IsPlaceMode { get; private set; } = true;
	public Pointer Pointer { get; private set; } = new Pointer();

	bool m_HasRightStickMoved = false;

	[NonSerialized] InputGlyphMap m_GlyphMap;

	public bool HasGlyphMap => m_GlyphMap != null;
	public bool InputActive { get; private set; }
	public bool CameraLockActive { get; private set; }
	public EInputMode CurrentMode { get; private set; }
	public EInputDevice CurrentDevice { get; private set; }
	public EGamepadType CurrentGamepadType { get; private set; }
	public Player Player { get; private set; }

	public ATile CurrentPointerTile { get; private set; }
	bool m_CachedCurrentPointerTile;

	/// <summary>
	/// Used for debugging. Forces the interface to behave as if the set device were active.
	/// </summary>
	[SerializeField] EInputDevice m_EditorDeviceOverride = EInputDevice.None;


	Camera m_ActiveCamera;

	// Move throttling
	Vector2Int m_PrevMenuMoveVector;
	Vector2Int m_PrevMoveVector;
	float m_MoveThrottleTimer;
	float m_MoveMenuThrottleTimer;
	const float MOVE_THROTTLE_DELAY = 0.15f;
	const float MOVE_MENU_THROTTLE_DELAY = 0.3f;

	const string EDITOR_OVERRIDE_KEY = "Input.EditorOverrideDevice";

	const float ZOOM_MOUSE_SPEED = 2f;
	const float ZOOM_GAMEPAD_SPEED = 0.5f;

	// Rewired actions
	const int ACT_MOVE_H = 0;
	const int ACT_MOVE_V = 1;
	const int ACT_PLACE = 2;
	const int ACT_CAMERA_PAN = 6;
	const int ACT_REMOVE = 9;
	const int ACT_CAMERA_PAN_X = 10;
	const int ACT_CAMERA_PAN_Y = 11;
	const int ACT_CAMERA_ZOOM_IN = 12;
	const int ACT_CAMERA_ZOOM_OUT = 13;
	const int ACT_MENU_MOVE_H = 14;
	const int ACT_MENU_MOVE_V = 15;
	const int ACT_STORY_SKIP_MENU_MOVE_H = 43;
	const int ACT_STORY_SKIP_MENU_MOVE_V = 44;

	// Rewired map categories
	const int TYPE_GAME = 0;
	const int TYPE_MENU = 1;
	const int TYPE_STORY = 2;
	const int TYPE_CREDITS = 3;

	protected override void HandleInitialization()
	{
		SetInputActive( true );

		// Set device after everything is in place.
		UpdateCurrentDevice();
		Player = ReInput.players.GetPlayer( 0 );

		LoadGlyphMap();
	}

	protected override void HandleUninitialization() { }

	void LoadGlyphMap()
	{
		// Default, international keyboard and basic gamepad support.
		m_GlyphMap = Resources.Load<InputGlyphMap>( "Data/igm_Default" );
	}

	public void Update()
	{
		m_CachedCurrentPointerTile = false;
		CurrentPointerTile = null;

		UpdateCurrentDevice();
		UpdateMoveThrottle();
		UpdateMoveMenuThrottle();

		UpdateRightStickCheck();
	}

	void UpdateRightStickCheck()
	{
		if ( m_HasRightStickMoved && Mathf.Abs(Player.GetAxis(ACT_CAMERA_PAN_X)) < Mathf.Epsilon && Mathf.Abs(Player.GetAxis(ACT_CAMERA_PAN_Y)) < Mathf.Epsilon )
		{
			OnRightStickRelease.Invoke();
			m_HasRightStickMoved = false;
		}
	}

	void UpdateCurrentDevice()
	{
		if ( !InputActive )
			return;

		// Detect device based on the type of controller that has received the most recent input.
		EInputDevice device = GetDeviceFromControllerType( ReInput.controllers.GetLastActiveControllerType() );
		if ( Application.isEditor && m_EditorDeviceOverride != EInputDevice.None ) // But allow for device spoofing in editor...
			device = m_EditorDeviceOverride;
		SetCurrentDevice( device );

		// Pointer position is device dependant and must be updated last.
		if (CurrentMode == EInputMode.Pointer)
		{
			Pointer.Update();
		}
		else
		{
			Pointer.Reset();
		}
	}

	public void SetInputActive( bool set )
	{
		if ( set != InputActive )
		{
			InputActive = set;
			OnActiveChanged.Invoke( InputActive );
		}
	}

	public void SetCameraLockActive( bool set )
	{
		if (set != CameraLockActive)
		{
			CameraLockActive = set;
			OnCameraLockActive.Invoke(CameraLockActive);
		}
	}

	public void SetCurrentDevice( EInputDevice device )
	{
		if( CurrentDevice != device )
		{
			CurrentDevice = device;
			OnDeviceChanged.Invoke( CurrentDevice );

			EInputMode modeFromDevice = GetModeFromDevice( CurrentDevice );
			// Set input mode based on device. This is to be expanded when more modes are required.
			if ( CurrentMode != modeFromDevice )
			{
				CurrentMode = modeFromDevice;
				OnInputModeChanged.Invoke( CurrentMode );
			}
		}
	}

	public void SetMainCamera( Camera cam )
	{
		if( m_ActiveCamera != cam && cam != null )
		{
			m_ActiveCamera = cam;
			OnCameraChanged.Invoke();
		}
	}

	public void SetPlaceMode(bool isPlace)
	{
		IsPlaceMode = isPlace;
		OnPlaceModeUpdated.Invoke(IsPlaceMode);
	}

	public void TogglePlaceMode()
	{
		SetPlaceMode(!IsPlaceMode);
	}

	public bool IsInteractHeld()
	{
		return Player.GetButton(ACT_PLACE) || Input.GetMouseButton( 0 ) || Input.touchCount > 0;
	}

	public bool IsSemaphoreInteractHeld()
	{
		return IsInteractHeld() || Player.GetButton( ACT_CAMERA_PAN );
	}

	public bool IsRemoveHeld()
	{
		return Player.GetButton( ACT_REMOVE ) || Input.GetMouseButton( 1 );
	}

	public Vector3 GetPointerWorldPosition()
	{
		if ( m_ActiveCamera == null )
			return Vector3.zero;

		Vector3 pos = Pointer.CurrentPos;
		pos.z = -m_ActiveCamera.transform.localPosition.z; // Plane Z

		return m_ActiveCamera.ScreenToWorldPoint( pos );
	}

	/// <summary>
	/// Returns a game tile the pointer is over, if one can be found.
	/// </summary>
	public ATile GetTilePointerInput()
	{
		if( m_ActiveCamera == null || !InputActive )
			return null;

		if( m_CachedCurrentPointerTile )
			return CurrentPointerTile;

		m_CachedCurrentPointerTile = true;

		if( IsInputCorrect() )
		{
			Vector2 pos = Pointer.CurrentPos;
			bool rayHit = Physics.Raycast( m_ActiveCamera.ScreenPointToRay( pos ), out RaycastHit hit, 100.0f );

			if( rayHit )
			{
				CurrentPointerTile = hit.transform.GetComponent<ATile>();
				return CurrentPointerTile;
			}
		}

		return null;
	}

	public bool IsInputCorrect()
	{
		if( CurrentDevice == EInputDevice.Touch ) // Mobile input requires touch above tile
		{
			if( Input.touchCount > 0 && ( Input.touches[0].phase == TouchPhase.Began ||
				Input.touches[0].phase == TouchPhase.Moved ||
				Input.touches[0].phase == TouchPhase.Stationary ) )
			{
				return !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject( Input.GetTouch( 0 ).fingerId );
			}

			return false;
		}
		else
		{
			return !UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject( -1 );
		}
	}

	/// <summary>
	/// Returns a universal movement vector either from the keyboard WASD/Arrows or a controller's left analog. Is normalized between -1 and 1 for both follow any camera rotations.
	/// Is throttled in that meaning this will not return same results over a short time. This is better for grid based movement where key presses should move player a single step and not the same step every frame.
	/// </summary>
	public Vector2Int GetMoveVectorThrottled()
	{
		if( m_MoveThrottleTimer <= 0.0f )
		{
			Vector2Int move = GetMoveVector();
			if( move.magnitude > 0.0f )
			{
				m_PrevMoveVector = move;
				m_MoveThrottleTimer = MOVE_THROTTLE_DELAY;
				return move;
			}
		}

		return Vector2Int.zero;
	}

	public Vector2Int GetMoveVector()
	{
		
		Vector2 axis = Vector2.zero;

		if (Player != null)
		{
			axis = new Vector2(Player.GetAxisRaw(ACT_MOVE_H), Player.GetAxisRaw(ACT_MOVE_V));
		}

		if ( Mathf.Abs( axis.magnitude ) > float.Epsilon )
		{
			Vector2 move = Vector2.zero;
			if( Mathf.Abs( axis.x ) > Mathf.Abs( axis.y ) )
			{
				move.x = axis.x.Normalize();
			}
			else
			{
				move.y = axis.y.Normalize();
			}
			
			return Vector2Int.RoundToInt( move );
		}

		return Vector2Int.zero;
	}
	
	public Vector2Int GetMoveVectorMenu()
	{
		
		Vector2 axis = Vector2.zero;

		if (Player != null)
		{
			axis = new Vector2(Player.GetAxisRaw(ACT_MENU_MOVE_H), Player.GetAxisRaw(ACT_MENU_MOVE_V));
		}

		if ( Mathf.Abs( axis.magnitude ) > float.Epsilon )
		{
			Vector2 move = Vector2.zero;
			if( Mathf.Abs( axis.x ) > Mathf.Abs( axis.y ) )
			{
				move.x = axis.x.Normalize();
			}
			else
			{
				move.y = axis.y.Normalize();
			}
			
			return Vector2Int.RoundToInt( move );
		}

		return Vector2Int.zero;
	}
	
	public Vector2Int GetMoveVectorThrottledMenu()
	{
		if( m_MoveMenuThrottleTimer <= 0.0f )
		{
			Vector2Int move = GetMoveVectorMenu();
			if( move.magnitude > 0.0f )
			{
				m_PrevMenuMoveVector = move;
				m_MoveMenuThrottleTimer = MOVE_MENU_THROTTLE_DELAY;
				return move;
			}
		}

		return Vector2Int.zero;
	}
	
	public Vector2 GetMoveVectorStory()
	{
		
		Vector2 axis = Vector2.zero;

		if (Player != null)
		{
			axis = new Vector2(Player.GetAxisRaw(ACT_STORY_SKIP_MENU_MOVE_H), Player.GetAxisRaw(ACT_STORY_SKIP_MENU_MOVE_V));
		}

		if ( Mathf.Abs( axis.magnitude ) > float.Epsilon )
		{
			return axis;
		}

		return Vector2Int.zero;
	}

	void UpdateMoveThrottle()
	{
		Vector2Int moveVector = GetMoveVector();

		bool dirSwitch = CheckVectorDirSwap( moveVector, m_PrevMoveVector );
		if( dirSwitch )
		{
			m_MoveThrottleTimer = 0.0f;
			return;
		}

		if( moveVector.magnitude > float.Epsilon && m_MoveThrottleTimer > 0.0f )
		{
			m_MoveThrottleTimer -= Time.deltaTime;
		}
		else
		{
			m_MoveThrottleTimer = 0.0f;
		}
	}

	void UpdateMoveMenuThrottle()
	{
		Vector2Int moveVector = GetMoveVectorMenu();

		bool dirSwitch = CheckVectorDirSwap( moveVector, m_PrevMenuMoveVector );
		if( dirSwitch )
		{
			m_MoveMenuThrottleTimer = 0.0f;
			return;
		}

		if( moveVector.magnitude > float.Epsilon && m_MoveMenuThrottleTimer > 0.0f )
		{
			m_MoveMenuThrottleTimer -= Time.deltaTime;
		}
		else
		{
			m_MoveMenuThrottleTimer = 0.0f;
		}
	}

	bool CheckVectorDirSwap( Vector2Int moveVector, Vector2Int prevMoveVector )
	{
		var flip = new Vector2Int( Mathf.Abs( moveVector.y ), Mathf.Abs( moveVector.x ) );
		var prevMoveFlip = new Vector2Int( Mathf.Abs( prevMoveVector.x ), Mathf.Abs( prevMoveVector.y ) );

		// Reads as "By passing the same vector twice in a row, we mean to move from one tile to another."
		// Direction changes up, down, left, right must result in a reset (function not being throttled).
		return ( prevMoveVector == moveVector * -1 || prevMoveFlip == flip ) && moveVector != Vector2Int.zero;
	}

	public float GetZoomDelta()
	{
		if ( CurrentDevice == EInputDevice.Mouse && !Input.GetKey( KeyCode.LeftControl ) )
		{
			return Mathf.Clamp( Input.mouseScrollDelta.y, -1f, 1f ) * ZOOM_MOUSE_SPEED;
		}
		else if ( CurrentDevice == EInputDevice.Gamepad )
		{
			float leftTrigger = Player.GetAxis( ACT_CAMERA_ZOOM_IN );
			float rightTrigger = Player.GetAxis( ACT_CAMERA_ZOOM_OUT );

			return ( rightTrigger - leftTrigger ) * ZOOM_GAMEPAD_SPEED;
		}

		return 0f;
	}

	/// <summary>
	/// Grabs the sprite relating to a keycode as defined by the glyph map.
	/// </summary>
	/// <returns></returns>
	public Sprite GetKeyboardGlyph( KeyCode code )
	{
		if ( m_GlyphMap == null )
			return null;

		return m_GlyphMap.GetKeyboardGlyph( code );
	}

	/// <summary>
	/// Grabs the label relating to a keycode as defined by the glyph map.
	/// </summary>
	/// <returns></returns>
	public string GetKeyboardGlyphLabel( KeyCode code )
	{
		if ( m_GlyphMap == null )
			return string.Empty;

		return m_GlyphMap.GetKeyboardGlyphLabel( code );
	}

	/// <summary>
	/// Grabs the max label size.
	/// </summary>
	/// <returns></returns>
	public float GetKeyboardGlyphLabelMaxSize( string label )
	{
		if ( m_GlyphMap == null )
			return InputGlyphMap.DEFAULT_LABEL_SIZE;

		return m_GlyphMap.GetKeyboardGlyphLabelMaxSize( label );
	}

	/// <summary>
	/// Grabs the sprite relating to a gamepad input code as defined by the glyph map.
	/// </summary>
	/// <returns></returns>
	public Sprite GetGamepadGlyph( EGamepadInputCode code )
	{
		if ( m_GlyphMap == null )
			return null;

		return m_GlyphMap.GetGamepadGlyph( CurrentGamepadType, code );
	}

	/// <summary>
	/// Grabs the sprite relating to a mouse button as defined by the glyph map.
	/// </summary>
	/// <returns></returns>
	public Sprite GetMouseGlyph( EMouseButton button )
	{
		if ( m_GlyphMap == null )
			return null;

		return m_GlyphMap.GetMouseGlyph( button );
	}

	public Vector2 GetCameraPanVectorNonTouch()
	{
		if ( CurrentDevice == EInputDevice.Mouse )
		{
			if ( Input.GetMouseButton( 2 ) )
			{
				return -Pointer.PrevDelta;
			}
		}
		else if ( CurrentDevice == EInputDevice.Gamepad )
		{
			var value = new Vector2( Player.GetAxis( ACT_CAMERA_PAN_X ), -Player.GetAxis( ACT_CAMERA_PAN_Y ) );

			if ( value != Vector2.zero )
			{
				m_HasRightStickMoved = true;
			}
			
			return value * 5f;
		}

		return Vector2.zero;
	}

	public void SetMenuMapActive(bool set)
	{
		var map = Player.controllers.maps;
		map.SetMapsEnabled( !set, TYPE_GAME );
		map.SetMapsEnabled( set, TYPE_MENU );
	}

	public void SetPlayerInputMap(EInputMap map)
	{
		var playerMap = Player.controllers.maps;
		playerMap.SetMapsEnabled( map == EInputMap.Game, TYPE_GAME );
		playerMap.SetMapsEnabled( map == EInputMap.Menu, TYPE_MENU );
		playerMap.SetMapsEnabled( map == EInputMap.Story, TYPE_STORY );
		playerMap.SetMapsEnabled( map == EInputMap.Credits, TYPE_CREDITS );
	}
	
	// Static
	public static EInputMode GetModeFromDevice( EInputDevice device )
	{
		switch( device )
		{
		case EInputDevice.Mouse:
		case EInputDevice.Touch:
			return EInputMode.Pointer;
		case EInputDevice.Keyboard:
		case EInputDevice.Gamepad:
			return EInputMode.Selection;
		default:
			return EInputMode.Pointer;
		}
	}

	public static EInputDevice GetDeviceFromControllerType( ControllerType type )
	{
		var mobile = AppManager.Instance.Platform.IsMobile;

		switch ( type )
		{
			case ControllerType.Mouse:
				return mobile ? EInputDevice.Touch : EInputDevice.Mouse;
			case ControllerType.Keyboard:
				return mobile ? EInputDevice.Touch : EInputDevice.Keyboard;
			case ControllerType.Joystick:
				return EInputDevice.Gamepad;
			default:
				return EInputDevice.Touch;
		}
	}
}
