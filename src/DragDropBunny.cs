/*
 * Lets the player buy towers by pressing one of four generator icons, dragging a copy of that
 * tower with a range circle, and releasing it over a free tower base. It also lets the player sell
 * or upgrade a placed tower through an options popup. Update sends each left-button press to
 * createGenerator, and to updateTower when no icon was hit; while the button is held and
 * isDragging is set it calls dragGenerator, and on release it calls stopDragGenerator.
 * GeneratorState is set when a drag starts and tells the later steps which of newBunny,
 * newNuclear, newFrozen or newSky to move, place or destroy. newBunny is also reused to hold
 * whichever placed tower the options popup belongs to.
 */
using UnityEngine;
using Assets.Scripts.Model;
using Assets.Scripts.Util;
using System.Collections;

public class DragDropBunny : MonoBehaviour {

	/// <summary>
	/// Static, so every instance of this component shares it; it is set when a drag starts and
	/// cleared on button release, and Update uses it to route held and released buttons to the drag
	/// handlers.
	/// </summary>
	public static bool isDragging = false;
	Camera mainCamera;

	public GameObject BunnyPrefab;
	GameObject newBunny;

	public GameObject NuclearPrefab;
	GameObject newNuclear;

	public GameObject SkyPrefab;
	GameObject newSky;

	public GameObject FrozenPrefab;
	public GameObject SmokePrefab;
	GameObject newFrozen;

	public GameObject BunnyGenerator;
	public GameObject NuclearGenerator;
	public GameObject FrozenGenerator;
	public GameObject SkyGenerator;

	public GameObject RangePrefab;
	/// <summary>
	/// One range indicator serves all four tower kinds; it exists only during a drag and is
	/// destroyed at release.
	/// </summary>
	GameObject newRange;
	/// <summary>
	/// Loaded once in Start; dragGenerator switches the range indicator between the red and green
	/// sprites.
	/// </summary>
	Sprite spriteRedRange;
	Sprite spriteGreenRange;

	public GameObject TowerOptionsPrefab;
	/// <summary>
	/// Popup that updateTower opens for the selected tower; while it exists, the next click is read
	/// as a choice in it.
	/// </summary>
	GameObject newTowerOptions;
	/// <summary>
	/// Tower base under the selected tower, recorded when the popup opens so that a sale can mark
	/// the base free again.
	/// </summary>
	GameObject newTowerBase;


	/*
	 * 记录目前拖动的是哪个防御塔
	 * 0：gunbuny
	 * 1：nuclearBuny
	 * 2：frozen
	 * 3：sky
	 */
	int GeneratorState;

	// Use this for initialization
	void Start () {
		mainCamera = Camera.main;
		// Both range sprites are loaded once from Sprites/Tower, and GeneratorState starts at 0,
		// the gun kind.
		spriteRedRange = ValriroUtil.getSpritePath("Sprites/Tower", "range");
		spriteGreenRange = ValriroUtil.getSpritePath("Sprites/Tower", "range_green");
		GeneratorState = 0;
	}
	
	// Update is called once per frame
	void Update () {
		// Only one branch runs per frame: a press starts either a drag or a tower interaction,
		// holding moves the drag, and release ends it; presses while isDragging is set are
		// ignored.
		if (Input.GetMouseButtonDown (0) && !isDragging) {

			// Destroy is deferred to the end of the frame, so newTowerOptions still compares
			// non-null inside updateTower during this same click and the chosen option is still
			// handled; if an icon was hit instead, the popup disappears at frame end.
			Destroy(newTowerOptions);

			//如果没有点击到防御塔产生器，就看看能不能升级防御塔
			if(!createGenerator())
			{
				//这里说明没有创建Generator，而是要升级防御塔了
				updateTower();
			}
		} else if (Input.GetMouseButton (0) && isDragging) {

			dragGenerator();

		} else if (Input.GetMouseButtonUp (0) && isDragging) {

			stopDragGenerator();
		}
	}

	/// <summary>
	/// Starts a gun tower drag from code, with no click test and no click sound; any state other
	/// than 1 does nothing.
	/// </summary>
	public void createGenerator(int state)
	{
		if (state == 1) 
		{
			isDragging = true;
			newBunny = Instantiate (BunnyPrefab, BunnyGenerator.transform.position, Quaternion.identity) as GameObject;
			newRange = Instantiate (RangePrefab, BunnyGenerator.transform.position, Quaternion.identity) as GameObject;
			//设置攻击范围
			newRange.GetComponent<Range>().setDistance(Constants.MinDistanceForGun * Global.rangeSize);
			GeneratorState = 0;
		}
	}

	private bool createGenerator()
	{
		Vector2 clickPoint = mainCamera.ScreenToWorldPoint (Input.mousePosition);
		// Only colliders on the BunnyGenerator layer are tested, so towers or bases under the
		// cursor cannot be picked here.
		Collider2D target = Physics2D.OverlapPoint(clickPoint, 1 << LayerMask.NameToLayer ("BunnyGenerator"));

		// Each branch spawns the tower and a range indicator at the icon, sizes the range from
		// that kind's minimum distance times Global.rangeSize, and records the kind in
		// GeneratorState for the drag and drop steps.
		if (BunnyGenerator.GetComponent<CircleCollider2D> () == target) {
			isDragging = true;
			newBunny = Instantiate (BunnyPrefab, BunnyGenerator.transform.position, Quaternion.identity) as GameObject;
			newRange = Instantiate (RangePrefab, BunnyGenerator.transform.position, Quaternion.identity) as GameObject;
			//设置攻击范围
			newRange.GetComponent<Range>().setDistance(Constants.MinDistanceForGun * Global.rangeSize);
			GeneratorState = 0;
			AudioManager.Instance.PlayClickTower();
			return true;
		} 
		else if (NuclearGenerator.GetComponent<CircleCollider2D> () == target){
			isDragging = true;
			newNuclear = Instantiate (NuclearPrefab, NuclearGenerator.transform.position, Quaternion.identity) as GameObject;
			newRange = Instantiate (RangePrefab, NuclearGenerator.transform.position, Quaternion.identity) as GameObject;
			//设置攻击范围
			newRange.GetComponent<Range>().setDistance(Constants.MinDistanceForNuclear * Global.rangeSize);
			GeneratorState = 1;
			AudioManager.Instance.PlayClickTower();
			return true;
		}
		else if (FrozenGenerator.GetComponent<CircleCollider2D> () == target){
			isDragging = true;
			newFrozen = Instantiate (FrozenPrefab, FrozenGenerator.transform.position, Quaternion.identity) as GameObject;
			newRange = Instantiate (RangePrefab, FrozenGenerator.transform.position, Quaternion.identity) as GameObject;
			//设置攻击范围
			newRange.GetComponent<Range>().setDistance(Constants.MinDistanceForFrozen * Global.rangeSize);
			GeneratorState = 2;
			AudioManager.Instance.PlayClickTower();
			return true;
		}
		else if (SkyGenerator.GetComponent<CircleCollider2D> () == target){
			isDragging = true;
			newSky = Instantiate (SkyPrefab, SkyGenerator.transform.position, Quaternion.identity) as GameObject;
			newRange = Instantiate (RangePrefab, SkyGenerator.transform.position, Quaternion.identity) as GameObject;
			//设置攻击范围
			newRange.GetComponent<Range>().setDistance(Constants.MinDistanceForSky * Global.rangeSize);
			GeneratorState = 3;
			AudioManager.Instance.PlayClickTower();
			return true;
		}

		//什么也没有按到
		return false;

	}

	private void dragGenerator()
	{
		//将鼠标坐标转换为世界坐标
		Vector3 curPosition = Camera.main.ScreenToWorldPoint (Input.mousePosition);
		// Zeroing z keeps the dragged objects on the 2D plane instead of at the camera's depth.
		curPosition.z = 0f;

		/*
		 * 将拖动到的物体的位置设置为当前鼠标坐标
		 */
		if (GeneratorState == 0)
		{
			// Only the object of the kind stored in GeneratorState is moved; the other references
			// may still point at objects from earlier drags.
			newBunny.transform.position = curPosition;
		}
		else if (GeneratorState == 1)
		{
			newNuclear.transform.position = curPosition;
		}
		else if (GeneratorState == 2)
		{
			newFrozen.transform.position = curPosition;
		}
		else if (GeneratorState == 3)
		{
			newSky.transform.position = curPosition;
		}

		// 将攻击范围物体的位置设置为当前鼠标坐标
		newRange.transform.position = curPosition;

		/*
		 * 下面要做的就是获取鼠标下的物体是不是Tower的对象
		 * 如果是就要显示绿色的攻击范围，否则显示红色的
		 */
		//获取从摄像机到鼠标坐标的射线
		Ray mRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		//获取射线上的所有物体
		RaycastHit2D[] hitObj = Physics2D.RaycastAll(mRay.origin, mRay.direction);
		//这里说明在产生器下面没有防御塔，可以将攻击范围显示成绿色
		Transform towerBase = ValriroUtil.getRayCastObj(hitObj,"TowerBase");
		// Green means a drop here would land on a free base; red covers both no base under the
		// cursor and an occupied base. Money is not checked here, so green does not promise that
		// the purchase will succeed.
		if (towerBase != null && !towerBase.GetComponent<TowerBase>().isHasTower) 
		{
			newRange.GetComponent<SpriteRenderer>().sprite = spriteGreenRange;
		} else {
			newRange.GetComponent<SpriteRenderer>().sprite = spriteRedRange;
		}
	}

	private void stopDragGenerator()
	{
		// Cleared first so that the next press starts a fresh click even when placement fails
		// below.
		isDragging = false;

		Destroy (newRange);

		//获取从摄像机到鼠标坐标的射线
		Ray mRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		//获取射线上的所有物体
		RaycastHit2D[] hitObj = Physics2D.RaycastAll(mRay.origin, mRay.direction,Mathf.Infinity,~(1 << LayerMask.NameToLayer ("BunnyGenerator")));

		//这里说明在产生器下面没有防御塔，可以将Bunny放置在这里
		Transform towerBase = ValriroUtil.getRayCastObj (hitObj, "TowerBase");
		// Unlike in dragGenerator, the ray ignores the BunnyGenerator layer. The base is marked
		// occupied before the money check and set free again if the player cannot pay, so a base
		// stays occupied only when a tower was really placed.
		if (towerBase != null && !towerBase.GetComponent<TowerBase>().isHasTower) {
			towerBase.GetComponent<TowerBase> ().isHasTower = true;
			Vector3 pos = towerBase.position;
			if (GeneratorState == 0) {
				// Placement snaps the tower to the base, activates it and subtracts the cost; for
				// example, with 150 money and a cost of 100 the tower is built and 50 remains,
				// while with 90 the dragged copy is destroyed and the error sound plays.
				if (GameManager.Instance.MoneyAvailable >= Constants.GunCost) {
					newBunny.transform.position = pos;
					newBunny.GetComponent<Gun>().Activate();
					GameManager.Instance.AlterMoneyAvailable (- Constants.GunCost);
					AudioManager.Instance.PlayBuildSuccess ();
				} else {
					towerBase.GetComponent<TowerBase> ().isHasTower = false;
					Destroy (newBunny);
					AudioManager.Instance.PlayBuildError ();
				}
			} else if (GeneratorState == 1) {
				if (GameManager.Instance.MoneyAvailable >= Constants.NuclearCost) {
					newNuclear.transform.position = pos;
					newNuclear.GetComponent<Nuclear>().Activate();
					GameManager.Instance.AlterMoneyAvailable (- Constants.NuclearCost);
					AudioManager.Instance.PlayBuildSuccess ();
				} else {
					towerBase.GetComponent<TowerBase> ().isHasTower = false;
					Destroy (newNuclear);
					AudioManager.Instance.PlayBuildError ();
				}
			}
			else if (GeneratorState == 2) 
			{
				if (GameManager.Instance.MoneyAvailable >= Constants.FrozenCost) {
					newFrozen.transform.position = pos;
					newFrozen.GetComponent<Frozen>().Activate();
					GameManager.Instance.AlterMoneyAvailable (- Constants.FrozenCost);
					AudioManager.Instance.PlayBuildSuccess ();
				} else {
					towerBase.GetComponent<TowerBase> ().isHasTower = false;
					Destroy (newFrozen);
					AudioManager.Instance.PlayBuildError ();
				}
			}
			else if (GeneratorState == 3) 
			{
				if (GameManager.Instance.MoneyAvailable >= Constants.SkyCost) {
					newSky.transform.position = pos;
					newSky.GetComponent<Sky>().Activate();
					GameManager.Instance.AlterMoneyAvailable (- Constants.SkyCost);
					AudioManager.Instance.PlayBuildSuccess ();
				} else {
					towerBase.GetComponent<TowerBase> ().isHasTower = false;
					Destroy (newSky);
					AudioManager.Instance.PlayBuildError ();
				}
			}
		} 
		else {
			//播放不能建设的音效
			AudioManager.Instance.PlayBuildError ();
			//摧毁这个Bunny对象
			if (GeneratorState == 0) 
			{
				// No free base was under the cursor, so the dragged copy of the kind stored in
				// GeneratorState is destroyed and nothing stays on the map.
				Destroy(newBunny);
			}
			else if (GeneratorState == 1) 
			{
				Destroy(newNuclear);
			}
			else if (GeneratorState == 2) 
			{
				Destroy(newFrozen);
			}
			else if (GeneratorState == 3) 
			{
				Destroy(newSky);
			}
		}
	}

	IEnumerator initSmoke(Vector3 pos)
	{
		// The smoke appears one world unit below the given position and is removed after one
		// second; updateTower starts this after a sale or an upgrade.
		pos.y--;
		GameObject fSmoke = Instantiate (SmokePrefab, pos, Quaternion.identity) as GameObject;
		yield return new WaitForSeconds (1f);
		Destroy (fSmoke);
	}

	//防御塔升级
	void updateTower()
	{
		// Default model, kept if the selected object has none of the four tower components.
		TowerModel mTower = new TowerModel ();
		//获取从摄像机到鼠标坐标的射线
		Ray mRay = mainCamera.ScreenPointToRay(Input.mousePosition);
		//获取射线上的所有物体
		RaycastHit2D[] hitObj = Physics2D.RaycastAll(mRay.origin, mRay.direction);
		//这里说明已经点击了防御塔选项
		if (newTowerOptions != null && newBunny != null) 
		{
			if (newBunny.GetComponent<Gun>()!=null)
			{
				mTower = newBunny.GetComponent<Gun>().mTower;
			}
			else if (newBunny.GetComponent<Nuclear>()!=null)
			{
				mTower = newBunny.GetComponent<Nuclear>().mTower;
			}
			else if (newBunny.GetComponent<Frozen>()!=null)
			{
				mTower = newBunny.GetComponent<Frozen>().mTower;
			}
			else if (newBunny.GetComponent<Sky>()!=null)
			{
				mTower = newBunny.GetComponent<Sky>().mTower;
			}
				//这里已经选择卖掉防御塔
			Transform toSel = ValriroUtil.getRayCastObj (hitObj, "toSell");
			if (toSel != null) 
			{
				newTowerBase.GetComponent<TowerBase>().isHasTower = false;
				//卖掉防御塔，加钱
				GameManager.Instance.AlterMoneyAvailable(mTower.Cost * 2/3);
				// The smoke position is read before Destroy, which is deferred, so the tower's
				// position is still available here.
				StartCoroutine (initSmoke (newBunny.transform.position));
				Destroy (newBunny);
				AudioManager.Instance.PlayBuilding ();
			}
			//这里选择1级升级
			else 
			{
				toSel = ValriroUtil.getRayCastObj (hitObj, "toUpdate1");
				if (toSel != null) 
				{
					// The upgrade runs on whichever of the four tower components the selected
					// object has, followed by smoke and the success sound.
					if (GameManager.Instance.MoneyAvailable >= mTower.UpdateCost) 
					{
						if (newBunny.GetComponent<Gun>()!=null)
						{
							newBunny.GetComponent<Gun>().Upgrade();
						}
						else if (newBunny.GetComponent<Nuclear>()!=null)
						{
							newBunny.GetComponent<Nuclear>().Upgrade();
						}
						else if (newBunny.GetComponent<Frozen>()!=null)
						{
							newBunny.GetComponent<Frozen>().Upgrade();
						}
						else if (newBunny.GetComponent<Sky>()!=null)
						{
							newBunny.GetComponent<Sky>().Upgrade();
						}
						StartCoroutine (initSmoke (newBunny.transform.position));
						AudioManager.Instance.PlayBuildSuccess ();
					}
					else 
					{
						AudioManager.Instance.PlayBuildError ();
					}
				} 
				else 
				{
					//这里是选择二级升级
					toSel = ValriroUtil.getRayCastObj (hitObj, "toUpdate2");	
					if (toSel != null) 
					{
						// Same flow as the first upgrade, but checked against UpdateCost2 and
						// calling Upgrade2.
						if (GameManager.Instance.MoneyAvailable >= mTower.UpdateCost2) 
						{
							if (newBunny.GetComponent<Gun>()!=null)
							{
								newBunny.GetComponent<Gun>().Upgrade2();
							}
							else if (newBunny.GetComponent<Nuclear>()!=null)
							{
								newBunny.GetComponent<Nuclear>().Upgrade2();
							}
							else if (newBunny.GetComponent<Frozen>()!=null)
							{
								newBunny.GetComponent<Frozen>().Upgrade2();
							}
							else if (newBunny.GetComponent<Sky>()!=null)
							{
								newBunny.GetComponent<Sky>().Upgrade2();
							}
							StartCoroutine (initSmoke (newBunny.transform.position));
							AudioManager.Instance.PlayBuildSuccess ();
						} 
						else 
						{
							AudioManager.Instance.PlayBuildError ();
						}
					}
				}
			}
			//这里不管是是否有点击升级按钮，都要将选项摧毁
			Destroy (newTowerOptions);
			// The click sound plays on every path through this branch as the popup closes.
			AudioManager.Instance.PlayClickTower();
		}
		//这里说明选项不存在，可以激发防御塔选项
		else 
		{
			// No popup is open, so a click on a placed tower opens one for it; a click on anything
			// else does nothing.
			Transform bunny = ValriroUtil.getRayCastObj (hitObj, "Bunny");	
			if (bunny != null) 
			{
				Destroy (newTowerOptions);

				newBunny = bunny.gameObject;
				if (newBunny.GetComponent<Gun>()!=null)
				{
					mTower = newBunny.GetComponent<Gun>().mTower;
				}
				else if (newBunny.GetComponent<Nuclear>()!=null)
				{
					mTower = newBunny.GetComponent<Nuclear>().mTower;
				}
				else if (newBunny.GetComponent<Frozen>()!=null)
				{
					mTower = newBunny.GetComponent<Frozen>().mTower;
				}
				else if (newBunny.GetComponent<Sky>()!=null)
				{
					mTower = newBunny.GetComponent<Sky>().mTower;
				}
				// The popup is placed at the tower and given its model so that it can show that
				// tower's options.
				newTowerOptions = Instantiate (TowerOptionsPrefab, newBunny.transform.position, Quaternion.identity) as GameObject;
				newTowerOptions.GetComponent<TowerOptions>().setTower(mTower);
				AudioManager.Instance.PlayClickTower();


				// The same ray hits are searched for the base beneath, which a later sale frees;
				// if none is hit, newTowerBase keeps its earlier value.
				bunny = ValriroUtil.getRayCastObj (hitObj, "TowerBase");	
				if (bunny != null) 
				{
					newTowerBase = bunny.gameObject;
				}
			}
		}
	}
}
