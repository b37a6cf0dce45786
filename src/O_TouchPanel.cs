/*
 * Turns clicks on this panel into world-space line segments that must miss the player's circle.
 * Awake and OnInitGame look up the line and marker objects by name. OnInitGame runs on INIT_GAME;
 * it hides the markers and lines, tints the markers by the current cannon kind and clears the
 * pending start point. In OnPointerClick the first click sets a start point and each later click
 * is a candidate end point, checked against SettingVar.PLAYER_POSITION and PLAYER_RADIUS. A
 * segment that misses the circle becomes the line, and its end becomes the next start. Single-line
 * mode reuses one line and two markers, while two-line mode alternates two lines with three
 * markers, and each later click starts RetouchLine, which blocks clicks for SettingVar.LINE_TERM
 * seconds.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using NorvelixLibrary;
using DG.Tweening;

public class O_TouchPanel : MonoBehaviour, IPointerClickHandler, IEventListener {
	
	////////////////////////////////////////////////////////////
	//変数
	////////////////////////////////////////////////////////////
	//ローカル変数
	bool isRetouchPossible = true;
	/// <summary>
	/// Selects the two-line branch of OnPointerClick when true and the single-line branch when
	/// false.
	/// </summary>
	bool isActiveTwoLine = false;
	/// <summary>
	/// True once a start point is recorded; the first click after OnInitGame only sets the start
	/// and draws nothing.
	/// </summary>
	bool isBeforeTouch = false;
	/// <summary>
	/// In two-line mode, which line the next accepted click places; it flips only when a placement
	/// is accepted.
	/// </summary>
	bool isFirstLineTurn = true;
	/// <summary>
	/// Start of the next segment in screen pixels; after each accepted line it takes that line's
	/// end, so lines chain end to start.
	/// </summary>
	Vector2 beforePos;
	Vector2 afterPos;
	/// <summary>
	/// Z rotation in degrees, from 0 up to but not including 360, that turns the line's local +y
	/// axis along the segment.
	/// </summary>
	float degree;//角度
	/// <summary>
	/// Which marker the next accepted click moves: cycles 1, 2 in single-line mode and 1, 2, 3 in
	/// two-line mode.
	/// </summary>
	int clickPositionOrder;

	//オブジェクト
	public GameObject firstLineObject;
	public GameObject secondLineObject;
	public LineRenderer firstLineRenderer;
	public LineRenderer secondLineRenderer;
	public BoxCollider2D firstLineCollider;
	public BoxCollider2D secondLineCollider;
	public Sprite clickPositionYellow;
	public Sprite clickPositionRed;
	public Sprite clickPositionBlue;
	public Sprite clickPositionGreen;
	public Sprite clickPositionPurple;
	public GameObject clickPositionObject1;
	public GameObject clickPositionObject2;
	public GameObject clickPositionObject3;
	/// <summary>
	/// Filled in Awake from objects named DragObject0 to DragObject5; a name that is not found
	/// leaves a null slot.
	/// </summary>
	GameObject[] dragObject = new GameObject [6];
	/// <summary>
	/// First line collider's width as set in the scene, read once in Awake so that setting the
	/// height to a segment length keeps this width.
	/// </summary>
	float firstColliderX;
	float dist;
	Vector2 dir;
	/// <summary>
	/// Length of the current candidate segment in world units.
	/// </summary>
	float worldDist;
	Vector2 midPoint;

	////////////////////////////////////////////////////////////
	//初期化
	////////////////////////////////////////////////////////////
	// Awake/Start Method
	//--------------------------------------------------
	void Awake () {

		// GameObject.Find returns null for a missing or inactive object, and the GetComponent
		// calls below would then throw, so these names must exist and be active.
		firstLineObject = GameObject.Find("O_FirstLine");
		secondLineObject = GameObject.Find("O_SecondLine");
		firstLineRenderer = firstLineObject.GetComponent<LineRenderer>();
		secondLineRenderer = secondLineObject.GetComponent<LineRenderer>();
		firstLineCollider = firstLineObject.GetComponent<BoxCollider2D>();
		secondLineCollider = secondLineObject.GetComponent<BoxCollider2D>();
		firstColliderX = firstLineCollider.size.x;

		clickPositionObject1 = GameObject.Find("O_ClickPosition1");
		clickPositionObject2 = GameObject.Find("O_ClickPosition2");
		clickPositionObject3 = GameObject.Find("O_ClickPosition3");
		for(int i = 0;i < dragObject.Length;i++){
			dragObject[i] = GameObject.Find("DragObject"+i);
		}
	}

	//初期化
	void Start () {
		// The INIT_EVENT_LISTENER_IN_MANAGER subscription is made once here; the INIT_GAME one is
		// added now and again each time the manager posts that event, through
		// OnInitEventListenerInManager.
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER, OnEvent);
		InitEventListener();
	}

	// Event Init Method
	//--------------------------------------------------
	//EventListener初期化
	void InitEventListener() {
		M_EventManager.Instance.AddListener(EnumList.EVENT_TYPE.INIT_GAME, OnEvent);
	}

	//イベント処理
	public void OnEvent (EnumList.EVENT_TYPE eventType, Component sender, object param = null) {
		// Event types other than these two are ignored.
		switch (eventType) {
			case EnumList.EVENT_TYPE.INIT_EVENT_LISTENER_IN_MANAGER:
				OnInitEventListenerInManager();
				break;
			case EnumList.EVENT_TYPE.INIT_GAME:
				OnInitGame();
				break;
		}
	}

	////////////////////////////////////////////////////////////
	//Eventハンドラ
	////////////////////////////////////////////////////////////
	//花ドラッグ
	void OnCreateDragUI (int flowerKind) {
	}

	//EventListener初期化
	void OnInitEventListenerInManager () {
		InitEventListener();
	}

	//ゲーム初期化
	void OnInitGame () {
		
		// Set to 1 here, but the first click after a reset sets it to 2, because marker 1 then
		// holds the start point.
		clickPositionOrder = 1;//クリックポジション順番管理

		// Repeats Awake's lookups except firstColliderX, which keeps its Awake value.
		firstLineObject = GameObject.Find("O_FirstLine");
		secondLineObject = GameObject.Find("O_SecondLine");
		clickPositionObject1 = GameObject.Find("O_ClickPosition1");
		clickPositionObject2 = GameObject.Find("O_ClickPosition2");
		clickPositionObject3 = GameObject.Find("O_ClickPosition3");
		firstLineRenderer = firstLineObject.GetComponent<LineRenderer>();
		secondLineRenderer = secondLineObject.GetComponent<LineRenderer>();
		firstLineCollider = firstLineObject.GetComponent<BoxCollider2D>();
		secondLineCollider = secondLineObject.GetComponent<BoxCollider2D>();

		// Zero-duration scale tweens hide all three markers until a click scales one up.
		clickPositionObject1.transform.DOScale(Vector3.zero, 0f);
		clickPositionObject2.transform.DOScale(Vector3.zero, 0f);
		clickPositionObject3.transform.DOScale(Vector3.zero, 0f);
		// Marker colour follows the cannon kind: red for NORMAL, blue for BACK, purple for POISON,
		// yellow for SPLASH; any other kind keeps whatever sprite the markers already have.
		switch (M_GameManager.Instance.nowCannon) {
			case EnumList.CANNON_KIND.NORMAL:
				clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionRed;
				clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionRed;
				clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionRed;
				break;
			case EnumList.CANNON_KIND.BACK:
				clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionBlue;
				clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionBlue;
				clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionBlue;
				break;
			case EnumList.CANNON_KIND.POISON:
				clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionPurple;
				clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionPurple;
				clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionPurple;
				break;
			case EnumList.CANNON_KIND.SPLASH:
				clickPositionObject1.GetComponent<SpriteRenderer>().sprite = clickPositionYellow;
				clickPositionObject2.GetComponent<SpriteRenderer>().sprite = clickPositionYellow;
				clickPositionObject3.GetComponent<SpriteRenderer>().sprite = clickPositionYellow;
				break;
		}

		// Line sprites and colliders start switched off; only an accepted segment re-enables a
		// collider.
		firstLineObject.GetComponent<SpriteRenderer>().enabled = false;
		secondLineObject.GetComponent<SpriteRenderer>().enabled = false;
		firstLineObject.GetComponent<BoxCollider2D>().enabled = false;
		secondLineObject.GetComponent<BoxCollider2D>().enabled = false;
		// Clearing this makes the next click a new start point, not an end point.
		isBeforeTouch = false;
	}

	//タッチ開始
	public void OnPointerClick(PointerEventData eventData){
		
		//１線タッチ時
		if(!isActiveTwoLine && isRetouchPossible){

			//初タッチ時
			if(!isBeforeTouch){
				//初タッチ場所
				beforePos = eventData.position;
				Vector2 worldPos = Camera.main.ScreenToWorldPoint(beforePos);
				//タッチ状態に変更
				isBeforeTouch = true;
				//終点を開始位置に設定
				clickPositionObject1.transform.position = worldPos;
				clickPositionObject1.transform.DOScale(Vector3.one, 0.2f);
				// Both LineRenderer points go to the start, so the line has zero length until a
				// second click is accepted.
				firstLineRenderer.SetPosition(0, worldPos);
				firstLineRenderer.SetPosition(1, worldPos);
				clickPositionOrder = 2;

			//2回目以降のタッチ時
			}else if(isBeforeTouch){

				// The cooldown starts on every later click, including one that the radius test
				// below then rejects.
				StartCoroutine(RetouchLine());

				//終点
				afterPos = eventData.position;

				//始点から終点の距離
				dist = Vector2.Distance(beforePos, afterPos);
				
				//始点から終点の向き
				dir = afterPos - beforePos;

				//始点から終点の距離(ワールド座標用)
				worldDist = Vector2.Distance(Camera.main.ScreenToWorldPoint(afterPos), Camera.main.ScreenToWorldPoint(beforePos));

				//向きから角度を求める ( = degree)
				float angle = Mathf.Atan2(dir.x, dir.y) * (180 / Mathf.PI);//向きから角度を計算
				// Atan2(x, y) measures clockwise from screen up, and subtracting it from 360 gives
				// Unity's counterclockwise z angle. Example: dir (1,0) gives angle 90 and degree
				// 270, which turns local +y onto +x; dir (-1,0) gives -90, and 450 % 360 = 90.
				degree = (360 - angle) % 360;//度数に変更

				Vector2 world_pos1 = Camera.main.ScreenToWorldPoint(beforePos);//始点をワールド座標に変換
				Vector2 world_pos2 = Camera.main.ScreenToWorldPoint(afterPos);//終点をワールド座標に変換

				//線単体のベクトル
				Vector2 vec12 = world_pos2 - world_pos1;
				//始点から終点の距離

				//プレイヤーから始点の距離
				Vector2 vecP1 = SettingVar.PLAYER_POSITION - world_pos1;

				// Signed distance along the segment from the start to the foot of the
				// perpendicular from the player; it may be negative or longer than the segment. If
				// both clicks hit the same pixel, normalized is zero, ss is 0 and the foot is the
				// start.
				float ss = Vector2.Dot(vec12.normalized, vecP1);//始点と終点をつなげた線にプレイヤーから線を引いた時に線が当たる長さ

				//当たった部分のベクトル
				Vector2 vecGCHit = new Vector2(world_pos1.x + vec12.normalized.x * ss, world_pos1.y + vec12.normalized.y * ss);

				//当たった部分と終点の距離
				float distHit2 = Vector2.Distance(world_pos2, vecGCHit);
				//当たった部分と始点の距離
				float distHit1 = Vector2.Distance(world_pos1, vecGCHit);

				//始点か終点どちらからのほうが近いか
				if(distHit2 > distHit1){//始点からのほうが近い
					// A foot farther from the end than the whole segment length lies beyond the
					// start, so the start is the nearest point.
					if(distHit2 > worldDist){
						vecGCHit = world_pos1;
					}
				}else{//終点からのほうが近い
					// Example: start (0,0), end (4,0), player (6,3): ss = 6 and the foot is (6,0);
					// distHit1 = 6 > 4, so the nearest point is clamped to the end (4,0), about
					// 3.6 from the player.
					if(distHit1 > worldDist){
						vecGCHit = world_pos2;
					}
				}

				//プレイヤーと線の最近点の距離がプレイヤーの半径より長い ( = プレイヤーに線が当たっていない時 )
				if(SettingVar.PLAYER_RADIUS < Vector2.Distance(SettingVar.PLAYER_POSITION, vecGCHit)){
					
					// Reached only when the nearest point lies outside the player's radius;
					// otherwise the click changes nothing but the cooldown, and beforePos stays,
					// so the next click retries from the same start. The first line's sprite stays
					// hidden here, and the LineRenderer shows the line.
					firstLineObject.GetComponent<BoxCollider2D>().enabled = true;//1線当たり判定有効

					//線のサイズ(短さ)をここから終点までの距離にする
					firstLineObject.GetComponent<BoxCollider2D>().size = new Vector2(firstColliderX, worldDist);
					
					// Collider height is set to worldDist with width firstColliderX; rotation and
					// position are applied with zero-duration tweens.
					firstLineObject.transform.DORotate(new Vector3(0f, 0f, degree), 0f);//角度を変える
					// Halfway along dir from beforePos, found in screen pixels and then converted
					// to world space.
					midPoint = Camera.main.ScreenToWorldPoint(beforePos + new Vector2(dir.x*5/10f, dir.y*5/10f));//始点と終点の中点
					firstLineObject.transform.DOMove(new Vector3(midPoint.x, midPoint.y, 0f), 0f);

					//クリック位置の移動
					if(clickPositionOrder == 1){
						// Order 1 moves marker 1 and point 0, and order 2 moves marker 2 and point
						// 1, so the renderer spans the last two accepted clicks, with the newest
						// marker at full size and the older at 0.7.
						clickPositionObject1.transform.position = world_pos2;
						clickPositionObject1.transform.DOScale(Vector3.one, 0.2f);
						clickPositionObject2.transform.DOScale(Vector3.one*0.7f, 0.2f);
						firstLineRenderer.SetPosition(0, world_pos2);
						clickPositionOrder = 2;
					}else if(clickPositionOrder == 2){
						clickPositionObject2.transform.position = world_pos2;
						clickPositionObject1.transform.DOScale(Vector3.one*0.7f, 0.2f);
						clickPositionObject2.transform.DOScale(Vector3.one, 0.2f);
						firstLineRenderer.SetPosition(1, world_pos2);
						clickPositionOrder = 1;
					}

					//終点を始点に変更
					beforePos = afterPos;
				}
			}

		//２線タッチ時
		}else if(isActiveTwoLine && isRetouchPossible){

			//初タッチ時
			if(!isBeforeTouch){
				//初タッチ場所
				beforePos = eventData.position;
				Vector2 worldPos = Camera.main.ScreenToWorldPoint(beforePos);
				//タッチ状態に変更
				isBeforeTouch = true;
				//終点を開始位置に設定
				clickPositionObject1.transform.position = worldPos;
				clickPositionObject1.transform.DOScale(Vector3.one, 0.2f);
				// Unlike single-line mode, no LineRenderer point is set on the first touch.
				clickPositionOrder = 2;

			//2回目以降のタッチ時
			}else if(isBeforeTouch){
				
				// Both turns below use the same cooldown and the same nearest-point test as the
				// single-line branch; only how the line is sized and shown differs.
				StartCoroutine(RetouchLine());

				//線１が先に設置
				if(isFirstLineTurn){

					//終点
					afterPos = eventData.position;

					//始点から終点の距離
					dist = Vector2.Distance(beforePos, afterPos);
					
					//始点から終点の向き
					dir = afterPos - beforePos;

					//始点から終点の距離(ワールド座標用)
					worldDist = Vector2.Distance(Camera.main.ScreenToWorldPoint(afterPos), Camera.main.ScreenToWorldPoint(beforePos));

					//向きから角度を求める ( = degree)
					float angle = Mathf.Atan2(dir.x, dir.y) * (180 / Mathf.PI);//向きから角度を計算
					degree = (360 - angle) % 360;//度数に変更

					Vector2 world_pos1 = Camera.main.ScreenToWorldPoint(beforePos);//始点をワールド座標に変換
					Vector2 world_pos2 = Camera.main.ScreenToWorldPoint(afterPos);//終点をワールド座標に変換

					//線単体のベクトル
					Vector2 vec12 = world_pos2 - world_pos1;
					//始点から終点の距離

					//プレイヤーから始点の距離
					Vector2 vecP1 = SettingVar.PLAYER_POSITION - world_pos1;

					float ss = Vector2.Dot(vec12.normalized, vecP1);//始点と終点をつなげた線にプレイヤーから線を引いた時に線が当たる長さ

					//当たった部分のベクトル
					Vector2 vecGCHit = new Vector2(world_pos1.x + vec12.normalized.x * ss, world_pos1.y + vec12.normalized.y * ss);

					//当たった部分と終点の距離
					float distHit2 = Vector2.Distance(world_pos2, vecGCHit);
					//当たった部分と始点の距離
					float distHit1 = Vector2.Distance(world_pos1, vecGCHit);

					//始点か終点どちらからのほうが近いか
					if(distHit2 > distHit1){//始点からのほうが近い
						if(distHit2 > worldDist){
							vecGCHit = world_pos1;
						}
					}else{//終点からのほうが近い
						if(distHit1 > worldDist){
							vecGCHit = world_pos2;
						}
					}

					//プレイヤーと線の最近点の距離がプレイヤーの半径より長い ( = プレイヤーに線が当たっていない時 )
					if(SettingVar.PLAYER_RADIUS < Vector2.Distance(SettingVar.PLAYER_POSITION, vecGCHit)){
						
						// In this mode the length comes from the Y scale, set to 1.15 times
						// worldDist (a 2-unit segment gives 2.3), not from the collider size.
						firstLineObject.GetComponent<BoxCollider2D>().enabled = true;//1線当たり判定有効

						//線のサイズ(短さ)をここから終点までの距離にする
						firstLineObject.transform.DOScaleY(worldDist*1.15f, 0f);
						
						firstLineObject.transform.DORotate(new Vector3(0f, 0f, degree), 0f);//角度を変える
						midPoint = Camera.main.ScreenToWorldPoint(beforePos + new Vector2(dir.x*5/10f, dir.y*5/10f));//始点と終点の中点
						firstLineObject.transform.DOMove(new Vector3(midPoint.x, midPoint.y, 0f), 0f);

						//クリック位置の移動
						if(clickPositionOrder == 1){
							// The three markers cycle 1, 2, 3, 1: the one just moved is full size
							// and the other two shrink to 0.7.
							clickPositionObject1.transform.position = world_pos2;
							clickPositionObject1.transform.DOScale(Vector3.one, 0.2f);
							clickPositionObject2.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject3.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionOrder = 2;
						}else if(clickPositionOrder == 2){
							clickPositionObject2.transform.position = world_pos2;
							clickPositionObject1.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject2.transform.DOScale(Vector3.one, 0.2f);
							clickPositionOrder = 3;
						}else if(clickPositionOrder == 3){
							clickPositionObject3.transform.position = world_pos2;
							clickPositionObject1.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject2.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject3.transform.DOScale(Vector3.one, 0.2f);
							clickPositionOrder = 1;
						}

						//終点を始点に変更
						beforePos = afterPos;

						// Flips only on acceptance, so after a rejected click the same line is
						// placed next.
						isFirstLineTurn = false;//次は２線へ移る
					}

				//線２が先に設置
				}else if(!isFirstLineTurn){

					//終点
					afterPos = eventData.position;

					//始点から終点の距離
					dist = Vector2.Distance(beforePos, afterPos);
					
					//始点から終点の向き
					dir = afterPos - beforePos;

					//始点から終点の距離(ワールド座標用)
					worldDist = Vector2.Distance(Camera.main.ScreenToWorldPoint(afterPos), Camera.main.ScreenToWorldPoint(beforePos));

					//向きから角度を求める ( = degree)
					float angle = Mathf.Atan2(dir.x, dir.y) * (180 / Mathf.PI);//向きから角度を計算
					degree = (360 - angle) % 360;//度数に変更

					Vector2 world_pos1 = Camera.main.ScreenToWorldPoint(beforePos);//始点をワールド座標に変換
					Vector2 world_pos2 = Camera.main.ScreenToWorldPoint(afterPos);//終点をワールド座標に変換

					//線単体のベクトル
					Vector2 vec12 = world_pos2 - world_pos1;
					//始点から終点の距離

					//プレイヤーから始点の距離
					Vector2 vecP1 = SettingVar.PLAYER_POSITION - world_pos1;

					float ss = Vector2.Dot(vec12.normalized, vecP1);//始点と終点をつなげた線にプレイヤーから線を引いた時に線が当たる長さ

					//当たった部分のベクトル
					Vector2 vecGCHit = new Vector2(world_pos1.x + vec12.normalized.x * ss, world_pos1.y + vec12.normalized.y * ss);

					//当たった部分と終点の距離
					float distHit2 = Vector2.Distance(world_pos2, vecGCHit);
					//当たった部分と始点の距離
					float distHit1 = Vector2.Distance(world_pos1, vecGCHit);

					//始点か終点どちらからのほうが近いか
					if(distHit2 > distHit1){//始点からのほうが近い
						if(distHit2 > worldDist){
							vecGCHit = world_pos1;
						}
					}else{//終点からのほうが近い
						if(distHit1 > worldDist){
							vecGCHit = world_pos2;
						}
					}

					//プレイヤーと線の最近点の距離がプレイヤーの半径より長い ( = プレイヤーに線が当たっていない時 )
					if(SettingVar.PLAYER_RADIUS < Vector2.Distance(SettingVar.PLAYER_POSITION, vecGCHit)){
						
						//２線を有効にする
						secondLineObject.GetComponent<SpriteRenderer>().enabled=true;
						// The second line shows its own sprite and collider once it is first
						// placed.
						secondLineObject.GetComponent<BoxCollider2D>().enabled = true;

						//線のサイズ(短さ)をここから終点までの距離にする
						secondLineObject.transform.DOScaleY(worldDist*1.15f, 0f);
						
						secondLineObject.transform.DORotate(new Vector3(0f, 0f, degree), 0f);//角度を変える
						midPoint = Camera.main.ScreenToWorldPoint(beforePos + new Vector2(dir.x*5/10f, dir.y*5/10f));//始点と終点の中点
						secondLineObject.transform.DOMove(new Vector3(midPoint.x, midPoint.y, 0f), 0f);

						//クリック位置の移動
						if(clickPositionOrder == 1){
							// This branch also re-enables each marker's SpriteRenderer as it moves
							// it.
							clickPositionObject1.GetComponent<SpriteRenderer>().enabled = true;
							clickPositionObject1.transform.position = world_pos2;
							clickPositionObject1.transform.DOScale(Vector3.one, 0.2f);
							clickPositionObject2.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject3.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionOrder = 2;
						}else if(clickPositionOrder == 2){
							clickPositionObject2.GetComponent<SpriteRenderer>().enabled = true;
							clickPositionObject2.transform.position = world_pos2;
							clickPositionObject1.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject2.transform.DOScale(Vector3.one, 0.2f);
							clickPositionObject3.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionOrder = 3;
						}else if(clickPositionOrder == 3){
							clickPositionObject3.GetComponent<SpriteRenderer>().enabled = true;
							clickPositionObject3.transform.position = world_pos2;
							clickPositionObject1.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject2.transform.DOScale(Vector3.one*0.7f, 0.2f);
							clickPositionObject3.transform.DOScale(Vector3.one, 0.2f);
							clickPositionOrder = 1;
						}
						
						//終点を始点に変更
						beforePos = afterPos;

						isFirstLineTurn = true;//次は線１へ移る
					}
				}
			}
		}
	}

	//クリック待機
	//--------------------------------------------------
	public IEnumerator RetouchLine () {
		// While false, OnPointerClick matches neither top-level branch, so clicks are dropped for
		// SettingVar.LINE_TERM seconds.
		isRetouchPossible = false;
		yield return new WaitForSeconds(SettingVar.LINE_TERM);
		isRetouchPossible = true;
	}
}
