/*
 * Runs the flower placement zone: a cell-level view of the grid, a dictionary from each occupied
 * cell to its O_Flower, and a click state that decides what the next grid click does. Events
 * arrive through M_EventManager and OnEvent sends each one to its handler. A pick (ClickPickFlower
 * or OnMoveFlower) lights the empty cells that can be used. The next CLICK_GRID then creates,
 * moves or extends a flower, and most successful paths end in ClickActiveGrid(true), which returns
 * the state to EMPTY. LINE flowers take two clicks: the first end lights the reachable cells, and
 * the second end fills every cell between the two ends. InitGrid has to run before anything else
 * reads grid.
 */
using UnityEngine;
using NorvelixLibrary.EnumList;
using Gamelogic.Extensions;
using System.Collections.Generic;
using DG.Tweening;
using Gamelogic.Grids2;
using UnityEngine.UI;

namespace Gamelogic.Grids2
{
	/// <summary>
	/// Grid behaviour that is also an event listener; InitGrid is the override that builds its cell
	/// grid.
	/// </summary>
	public class O_Sets : GridBehaviour<GridPoint2, TileCell>, NorvelixLibrary.IEventListener
	{
		#region Public Fields
		/// <summary>
		/// Top sprites for each flower kind, indexed by flower level. OnUpgradeFlower reads index
		/// lv + 1, so the array length sets how far a flower can be upgraded.
		/// </summary>
		public Sprite[] fastFlowerTopSprite = new Sprite[5];//꽃 별 Top 스프라이트 배열
		public Sprite[] backFlowerTopSprite = new Sprite[5];
		public Sprite[] poisonFlowerTopSprite = new Sprite[5];
		public Sprite[] splashFlowerTopSprite = new Sprite[5];
		public Sprite[] aggroFlowerTopSprite = new Sprite[5];
		public Sprite[] lineFlowerTopSprite = new Sprite[5];

		/// <summary>
		/// Two bottom-sprite variants per level; each create, load or upgrade picks one with
		/// Random.Range(0, 2), so each has an even chance.
		/// </summary>
		public Sprite[] flowerBottomSprite1 = new Sprite[5];//꽃 별 Bottom 스프라이트 배열(2가지)
		public Sprite[] flowerBottomSprite2 = new Sprite[5];

		/// <summary>
		/// Active marks an empty cell that can take a flower, inactive one that cannot, and the
		/// mother sprite goes on the cell at (3, 4).
		/// </summary>
		public Sprite gridActiveSprite;
		public Sprite gridInactiveSprite;
		public Sprite gridMotherSprite;
		/// <summary>
		/// Indexed by (int) of the cell's CANNON_KIND, so any kind placed on a cell must map to an
		/// index below the array length.
		/// </summary>
		public Sprite[] gridFlowerSprite = new Sprite[6];
		#endregion

		#region Private Fields
		/// <summary>
		/// Decides how OnClickGrid reads the next click; ClickActiveGrid resets it to EMPTY.
		/// </summary>
		public ClickState clickState;
		/// <summary>
		/// Cell-level copy of Grid built in InitGrid; null until then, so every method that loops
		/// or indexes it needs InitGrid first.
		/// </summary>
		public IGrid<GridPoint2,O_SetCell> grid;
		/// <summary>
		/// One entry per occupied cell. A LINE flower has one entry for each cell it covers, all
		/// pointing at the same O_Flower. Dictionary.Add throws on a key that is already there, so
		/// a cell must be removed before it is keyed again.
		/// </summary>
		Dictionary<GridPoint2, O_Flower> flowerObject = new Dictionary<GridPoint2, O_Flower>();
		/// <summary>
		/// Kind from the last PICK_FLOWER; sets the type and sprite of cells filled by create and
		/// move clicks.
		/// </summary>
		CANNON_KIND pickFlower;

		/// <summary>
		/// First end of the LINE flower being built or moved; until the second end is placed, the
		/// flower is reached through this key.
		/// </summary>
		GridPoint2 firstWhiteFlower;
		/// <summary>
		/// Cell under which the next SET_FLOWER_GRID stores its new flower.
		/// </summary>
		GridPoint2 nowCreateFlower;
		/// <summary>
		/// Cell of the selected flower; upgrade, heal and the move and extend clicks look the
		/// flower up through it.
		/// </summary>
		GridPoint2 nowSelectFlower;
		/// <summary>
		/// LINE flower being moved or extended; set when a LINE flower is selected, created or
		/// loaded.
		/// </summary>
		O_Flower nowMoveFlower;

		GridEventTrigger gridEventTrigger;
		GridPoint2 nowMinWhiteUpgradeGrid;
		GridPoint2 nowMaxWhiteUpgradeGrid;

		/// <summary>
		/// True between the first and second end of a new LINE flower; CancelWhiteFlower acts only
		/// while it is set.
		/// </summary>
		bool isCreateNowWhite;

		/// <summary>
		/// While true, OnClickGrid ignores every click and the Tutorial methods run the same steps
		/// instead.
		/// </summary>
		public bool isTutorial = false;
		#endregion

		#region Initialization
		/// <summary>
		/// Marks every cell settable and leaves types and sprites alone.
		/// </summary>
		public void OnReset()
		{
			Reset();
		}

		/// <summary>
		/// Sends ten event types to OnEvent; any other event never reaches this object.
		/// </summary>
		public void InitEventListener()
		{
			M_EventManager.Instance.AddListener(EVENT_TYPE.CLICK_GRID, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.PICK_FLOWER, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.SET_FLOWER_GRID, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.MOVE_FLOWER, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.UPGRADE_FLOWER, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.HEAL_FLOWER, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.WHITE_FLOWER_UPGRADE, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.DESTROY_FLOWER_IN_SETS, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.INIT_GAME, OnEvent);
			M_EventManager.Instance.AddListener(EVENT_TYPE.SELL_FLOWER, OnEvent);
		}
		/// <summary>
		/// Each case casts param to the type its handler expects. A payload of another type throws
		/// InvalidCastException. A null payload for CLICK_GRID or PICK_FLOWER fails to unbox. Event
		/// types without a case fall through and do nothing.
		/// </summary>
		public void OnEvent(EVENT_TYPE eventType, Component sender, object param = null)
		{
			switch (eventType)
			{
				case EVENT_TYPE.DESTROY_FLOWER_IN_SETS:
					OnDestroyFlowerInSets((GameObject)param);
					break;
				case EVENT_TYPE.INIT_GAME:
					OnInitGame();
					break;
				case EVENT_TYPE.SELL_FLOWER:
					OnSellFlower((O_Flower)param);
					break;
				case EVENT_TYPE.CLICK_GRID:
					OnClickGrid((GridPoint2)param);
					break;
				case EVENT_TYPE.PICK_FLOWER:
					OnPickFlower((CANNON_KIND)param);
					break;
				case EVENT_TYPE.SET_FLOWER_GRID:
					OnSetFlowerGrid((GameObject)param);
					break;
				case EVENT_TYPE.MOVE_FLOWER:
					OnMoveFlower();
					break;
				case EVENT_TYPE.UPGRADE_FLOWER:
					OnUpgradeFlower();
					break;
				case EVENT_TYPE.HEAL_FLOWER:
					OnHealFlower();
					break;
				case EVENT_TYPE.WHITE_FLOWER_UPGRADE:
					OnWhiteFlowerUpgrade((O_Flower)param);
					break;
			}
		}
		/// <summary>
		/// Only clears bookkeeping. A LINE flower frees every cell in whiteFlowerGrid; any other
		/// kind frees param.grid. The freed cells are left settable with the inactive sprite, while
		/// OnDestroyFlowerInSets leaves its cells unsettable.
		/// </summary>
		void OnSellFlower(O_Flower param)
		{
			if (param.kind == CANNON_KIND.LINE)
			{
				for (int i = 0; i < param.whiteFlowerGrid.Count; i++)
				{
					grid[param.whiteFlowerGrid[i]].SetState(true);
					grid[param.whiteFlowerGrid[i]].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
					flowerObject.Remove(param.whiteFlowerGrid[i]);
				}
			}
			else
			{
				GridPoint2 removePoint = param.grid;
				grid[removePoint].SetState(true);
				grid[removePoint].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
				flowerObject.Remove(removePoint);
			}
		}
		/// <summary>
		/// Builds grid from the O_SetCell on each cell of Grid, then marks every cell settable. It
		/// makes the cell at (3, 4) the MOTHER cell, turns off every empty cell, and hides the
		/// grid.
		/// </summary>
		public override void InitGrid()
		{
			grid = Grid.CloneStructure(p => Grid[p].GetRequiredComponent<O_SetCell>());
			Reset();
			// The MOTHER type has to be set before ResetSettable(false), which only touches EMPTY
			// cells, so the mother cell keeps its own sprite and state.
			grid[new GridPoint2(3, 4)].SetState(false);
			grid[new GridPoint2(3,4)].SetType(CANNON_KIND.MOTHER, gridMotherSprite);
			// Tints the mother cell black through its SpriteRenderer.
			grid[new GridPoint2(3, 4)].GetComponent<SpriteRenderer>().color = Color.black;
			ResetSettable(false);


			// Fetched once here; no other method in this class reads it.
			gridEventTrigger = GetComponent<GridEventTrigger>();
			// Starts hidden: every cell goes fully transparent and this object's own
			// SpriteRenderer is turned off.
			GridAlphaControl(false);
		}
		#endregion

		#region Event Functions
		/// <summary>
		/// Rebuilds saved flowers from dbData outside the tutorial. Each PICK_FLOWER and
		/// LOAD_FLOWER post is expected to run its listeners synchronously, because the next
		/// lines read flowerObject entries that OnSetFlowerGrid adds during the post.
		/// </summary>
		void OnInitGame()
		{
			// In the tutorial no saved flowers are rebuilt; the gauge event at the end is still
			// posted.
			if (!M_GameManager.Instance.isTutorial)
			{
				DBData dbData = M_DataManager.Instance.dbData;
				foreach (flowerInfo value in dbData.flowerList)
				{
					// This class hears its own PICK_FLOWER, which sets pickFlower before the
					// flower is created.
					M_EventManager.Instance.PostNotification(EVENT_TYPE.PICK_FLOWER, this, value.kind);
					if (value.kind != CANNON_KIND.LINE)
					{
						// Must be set before the LOAD_FLOWER post, because OnSetFlowerGrid keys
						// the new flower by nowCreateFlower.
						nowCreateFlower = value.grid;
						// The z value grows with the row. For example, Y = 3 gives 3 ×
						// FLOWER_POSITION_STANDARD, so flowers in different rows are drawn at
						// different depths.
						M_EventManager.Instance.PostNotification(EVENT_TYPE.LOAD_FLOWER, this, new Vector3(GridMap.GridToWorld(value.grid).x, GridMap.GridToWorld(value.grid).y, SettingVar.FLOWER_POSITION_STANDARD * value.grid.Y));
						grid[value.grid].SetState(false);
						grid[value.grid].SetType(value.kind, gridFlowerSprite[(int)value.kind]);
						// OnSetFlowerGrid sent the gauge FIRST_FLOWER_HP. The saved hp, kind and
						// level overwrite the new flower's values after it exists.
						flowerObject[value.grid].hp = value.hp;
						flowerObject[value.grid].kind = value.kind;
						flowerObject[value.grid].lv = value.lv;
						O_Flower myFlower = flowerObject[value.grid];
						int myLv = myFlower.lv;

						Sprite tmpSprite;
						// One of the two bottom-sprite variants at the saved level. The last
						// argument false keeps the saved level instead of adding one.
						if (Random.Range(0, 2) == 0)
							tmpSprite = flowerBottomSprite1[myLv];
						else
							tmpSprite = flowerBottomSprite2[myLv];

						// LINE flowers go through the other branch; kinds without a case here keep
						// whatever sprites they were created with.
						switch (myFlower.kind)
						{
							case CANNON_KIND.FAST:
                                myFlower.UpgradeFlower(fastFlowerTopSprite[myLv], tmpSprite, false);
								break;
							case CANNON_KIND.BACK:
                                myFlower.UpgradeFlower(backFlowerTopSprite[myLv], tmpSprite, false);
								break;
							case CANNON_KIND.POISON:
                                myFlower.UpgradeFlower(poisonFlowerTopSprite[myLv], tmpSprite, false);
								break;
							case CANNON_KIND.SPLASH:
                                myFlower.UpgradeFlower(splashFlowerTopSprite[myLv], tmpSprite, false);
								break;
							case CANNON_KIND.AGGRO:
                                myFlower.UpgradeFlower(aggroFlowerTopSprite[myLv], tmpSprite, false);
								break;
						}
					}
					else if (value.kind == CANNON_KIND.LINE)
					{
						// A saved LINE flower is rebuilt from its two ends; end 0 is treated like
						// the first click of a new line.
						nowCreateFlower = value.whiteFlowerEndGrid[0];
						firstWhiteFlower = value.whiteFlowerEndGrid[0];
						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, this, new Vector3(GridMap.GridToWorld(value.whiteFlowerEndGrid[0]).x, GridMap.GridToWorld(value.whiteFlowerEndGrid[0]).y, SettingVar.FLOWER_POSITION_STANDARD * value.whiteFlowerEndGrid[0].Y));
						grid[value.whiteFlowerEndGrid[0]].SetState(false);
						grid[value.whiteFlowerEndGrid[0]].SetType(value.kind, gridFlowerSprite[(int)value.kind]);
						// The first end goes into both the covered-cell list and the end list,
						// just as a first click does.
						flowerObject[firstWhiteFlower].whiteFlowerGrid.Add(value.whiteFlowerEndGrid[0]);
						flowerObject[firstWhiteFlower].whiteFlowerEndGrid.Add(value.whiteFlowerEndGrid[0]);

						// The second end's cell is fetched now and only gets its state and type
						// after the fill below.
						O_SetCell tmpGrid = grid[value.whiteFlowerEndGrid[1]];
						O_Flower tmpFlower = flowerObject[firstWhiteFlower];

						// Starts at 1 for the first end; each in-between cell adds one, and the
						// second end adds one more. For example, ends (2,1) and (2,4) fill y = 2
						// and 3, so 1 + 2 + 1 = 4.
						tmpFlower.flowerRange = 1;

						// Equal X means a vertical line (isWidth false). Otherwise the ends are
						// taken to share a row.
						if (firstWhiteFlower.X == value.whiteFlowerEndGrid[1].X)
						{
							if (firstWhiteFlower.Y > value.whiteFlowerEndGrid[1].Y)
							{
								// Counts from the lower coordinate up, excluding both ends, so
								// each in-between cell is visited once whichever end is higher.
								for (int i = value.whiteFlowerEndGrid[1].Y + 1; i < firstWhiteFlower.Y; ++i)
								{
									grid[new GridPoint2(value.whiteFlowerEndGrid[1].X, i)].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									grid[new GridPoint2(value.whiteFlowerEndGrid[1].X, i)].SetState(false);
									// Every in-between cell is keyed to the same O_Flower, so a
									// click on any cell of the line finds it.
									flowerObject.Add(new GridPoint2(value.whiteFlowerEndGrid[1].X, i), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(value.whiteFlowerEndGrid[1].X, i));
									tmpFlower.flowerRange++;
								}
							}
							else
							{
								for (int i = firstWhiteFlower.Y + 1; i < value.whiteFlowerEndGrid[1].Y; ++i)
								{
									grid[new GridPoint2(value.whiteFlowerEndGrid[1].X, i)].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									grid[new GridPoint2(value.whiteFlowerEndGrid[1].X, i)].SetState(false);
									flowerObject.Add(new GridPoint2(value.whiteFlowerEndGrid[1].X, i), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(value.whiteFlowerEndGrid[1].X, i));
									tmpFlower.flowerRange++;
								}
							}
							tmpFlower.isWidth = false;
						}
						else
						{
							if (firstWhiteFlower.X > value.whiteFlowerEndGrid[1].X)
							{
								for (int i = value.whiteFlowerEndGrid[1].X + 1; i < firstWhiteFlower.X; ++i)
								{
									grid[new GridPoint2(i, value.whiteFlowerEndGrid[1].Y)].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									grid[new GridPoint2(i, value.whiteFlowerEndGrid[1].Y)].SetState(false);
									flowerObject.Add(new GridPoint2(i, value.whiteFlowerEndGrid[1].Y), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, value.whiteFlowerEndGrid[1].Y));
									tmpFlower.flowerRange++;
								}
							}
							else
							{
								for (int i = firstWhiteFlower.X + 1; i < value.whiteFlowerEndGrid[1].X; ++i)
								{
									grid[new GridPoint2(i, value.whiteFlowerEndGrid[1].Y)].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									grid[new GridPoint2(i, value.whiteFlowerEndGrid[1].Y)].SetState(false);
									flowerObject.Add(new GridPoint2(i, value.whiteFlowerEndGrid[1].Y), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, value.whiteFlowerEndGrid[1].Y));
									tmpFlower.flowerRange++;
								}
							}
							tmpFlower.isWidth = true;
						}

						// This is the +1 for the second end, which finishes flowerRange.
						tmpFlower.flowerRange++;
						tmpFlower.whiteFlowerGrid.Add(value.whiteFlowerEndGrid[1]);
						flowerObject[firstWhiteFlower].whiteFlowerEndGrid.Add(value.whiteFlowerEndGrid[1]);
						// The second end is keyed only now. Add would throw if the fill loop had
						// already keyed this cell, so the loops leave both ends out.
						flowerObject.Add(value.whiteFlowerEndGrid[1], flowerObject[firstWhiteFlower]);
						// The shared flower's grid field now names the second end.
						flowerObject[value.whiteFlowerEndGrid[1]].grid = value.whiteFlowerEndGrid[1];
						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);

						M_EventManager.Instance.PostNotification(EVENT_TYPE.LOAD_WHITE_FLOWER_SECOND, this, GridMap.GridToWorld(value.whiteFlowerEndGrid[1]));
						tmpGrid.SetState(false);
						tmpGrid.SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
						// Runs after every covered cell has the LINE type, so only the cells that
						// are still empty are turned off.
						ResetSettable(false);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
						// The loaded line becomes the current LINE flower for later move and
						// extend clicks.
						nowMoveFlower = flowerObject[value.whiteFlowerEndGrid[1]];
						M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flowerObject[firstWhiteFlower].gameObject);

						flowerObject[value.whiteFlowerEndGrid[1]].hp = value.hp;
						flowerObject[value.whiteFlowerEndGrid[1]].kind = value.kind;
						flowerObject[value.whiteFlowerEndGrid[1]].lv = value.lv;
						// After this assignment the flower and the saved entry refer to one list
						// object. The ends added to the flower's own list above are replaced by
						// it.
						flowerObject[value.whiteFlowerEndGrid[1]].whiteFlowerEndGrid = value.whiteFlowerEndGrid;
                        // The bottom slot gets gridActiveSprite instead of a random bottom sprite.
                        flowerObject[value.whiteFlowerEndGrid[1]].UpgradeFlower(lineFlowerTopSprite[value.lv], gridActiveSprite, false);
                    }
				}

				// Posted once, after every saved flower has been rebuilt.
				M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_LOAD_FLOWER, this);
			}
			// Posted in and out of the tutorial.
			M_EventManager.Instance.PostNotification(EVENT_TYPE.ALL_GAUSE_ACTIVE_CONTROL, this, false);
		}
		/// <summary>
		/// Stores the kind only; the click state is set by ClickPickFlower.
		/// </summary>
		void OnPickFlower(CANNON_KIND param)
		{
			pickFlower = param;
		}
		/// <summary>
		/// Keys the new flower under nowCreateFlower, so the caller has to set that field before
		/// posting the create event. A cell that is already keyed makes Add throw. The gauge starts
		/// at FIRST_FLOWER_HP, and the new flower becomes the selection.
		/// </summary>
		void OnSetFlowerGrid(GameObject param)
		{
			flowerObject.Add(nowCreateFlower, param.GetComponent<O_Flower>());//추가
			flowerObject[nowCreateFlower].flowerGrid = nowCreateFlower;
			flowerObject[nowCreateFlower].grid = nowCreateFlower;
			FlowerObjectAndGrid tmp = new FlowerObjectAndGrid(param, nowCreateFlower, SettingVar.FIRST_FLOWER_HP);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_GAUGE, this, tmp);

			FlowerObjectLayerInit();
			nowSelectFlower = nowCreateFlower;
		}
		/// <summary>
		/// The next click picks a destination; every empty cell is made settable so it can be
		/// chosen.
		/// </summary>
		void OnMoveFlower()
		{
			clickState = ClickState.MOVE_FLOWER;
			ResetSettable(true);
		}
		/// <summary>
		/// Lights the empty cells past each end of a LINE flower, along its axis, that the next
		/// level can reach. extendCount is CANNON_LINE_LEVEL[lv + 1] + 1 - flowerRange. For
		/// example, a next-level entry of 4 on a line covering 3 cells gives 4 + 1 - 3 = 2 cells
		/// past each end. A count of zero or less lights nothing.
		/// </summary>
		void OnWhiteFlowerUpgrade(O_Flower tmp)
		{
			clickState = ClickState.WHITE_FLOWER_UPGRADE;
			ResetSettable(false);
			int extendCount = SettingVar.CANNON_LINE_LEVEL[tmp.lv + 1] + 1 - tmp.flowerRange;
			if (tmp.isWidth)
			{
				GridPoint2 minGrid;
				GridPoint2 maxGrid;
				// Sorts the ends by X so one loop can walk right from maxGrid and the other left
				// from minGrid.
				if (tmp.whiteFlowerEndGrid[0].X > tmp.whiteFlowerEndGrid[1].X)
				{
					minGrid = tmp.whiteFlowerEndGrid[1];
					maxGrid = tmp.whiteFlowerEndGrid[0];
				}
				else
				{
					minGrid = tmp.whiteFlowerEndGrid[0];
					maxGrid = tmp.whiteFlowerEndGrid[1];
				}
				for (int i = 1; i <= extendCount; ++i)
				{
					// The bounds check comes before the index, so an end at the grid edge stops
					// the walk without reading outside the grid.
					if (maxGrid.X + i >= SettingVar.GRID_WIDTH)
						break;
					O_SetCell cell = grid[new GridPoint2(maxGrid.X + i, maxGrid.Y)];
					// The walk stops at the first occupied cell, so the lit cells always touch the
					// line without gaps.
					if (cell.cannonType != CANNON_KIND.EMPTY)
						break;
					cell.SetState(true);
					// Keeps the cell's type and swaps in the active sprite only.
					cell.SetType(cell.cannonType, gridActiveSprite);
				}
				for (int i = 1; i <= extendCount; ++i)
				{
					if (minGrid.X - i < 0)
						break;
					O_SetCell cell = grid[new GridPoint2(minGrid.X - i, minGrid.Y)];
					if (cell.cannonType != CANNON_KIND.EMPTY)
						break;
					cell.SetState(true);
					cell.SetType(cell.cannonType, gridActiveSprite);
				}
			}
			else if (!tmp.isWidth)
			{
				// The vertical case, the same as above but walking Y against GRID_HEIGHT.
				GridPoint2 minGrid;
				GridPoint2 maxGrid;
				if (tmp.whiteFlowerEndGrid[0].Y > tmp.whiteFlowerEndGrid[1].Y)
				{
					minGrid = tmp.whiteFlowerEndGrid[1];
					maxGrid = tmp.whiteFlowerEndGrid[0];
				}
				else
				{
					minGrid = tmp.whiteFlowerEndGrid[0];
					maxGrid = tmp.whiteFlowerEndGrid[1];
				}
				for (int i = 1; i <= extendCount; ++i)
				{
					if (maxGrid.Y + i >= SettingVar.GRID_HEIGHT)
						break;
					O_SetCell cell = grid[new GridPoint2(maxGrid.X, maxGrid.Y + i)];
					if (cell.cannonType != CANNON_KIND.EMPTY)
						break;
					cell.SetState(true);
					cell.SetType(cell.cannonType, gridActiveSprite);
				}
				for (int i = 1; i <= extendCount; ++i)
				{
					if (minGrid.Y - i < 0)
						break;
					O_SetCell cell = grid[new GridPoint2(minGrid.X, minGrid.Y - i)];
					if (cell.cannonType != CANNON_KIND.EMPTY)
						break;
					cell.SetState(true);
					cell.SetType(cell.cannonType, gridActiveSprite);
				}
			}
		}
		/// <summary>
		/// Frees the destroyed flower's cells and leaves them unsettable with the inactive sprite.
		/// A LINE flower frees every covered cell; any other kind is looked up through flowerGrid.
		/// </summary>
		void OnDestroyFlowerInSets(GameObject param)
		{
			O_Flower tmpFlower = param.GetComponent<O_Flower>();
			if (tmpFlower.kind == CANNON_KIND.LINE)
			{
				for (int i = 0; i < tmpFlower.whiteFlowerGrid.Count; ++i)
				{
					grid[tmpFlower.whiteFlowerGrid[i]].SetState(false);
					grid[tmpFlower.whiteFlowerGrid[i]].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
					flowerObject.Remove(tmpFlower.whiteFlowerGrid[i]);
				}
			}
			else if (tmpFlower.kind != CANNON_KIND.LINE)
			{
				grid[tmpFlower.flowerGrid].SetState(false);
				grid[tmpFlower.flowerGrid].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
				flowerObject.Remove(tmpFlower.flowerGrid);
			}
		}
		/// <summary>
		/// Upgrades the selected flower to the next level, so nowSelectFlower has to be keyed.
		/// tmpLv = lv + 1 picks the top and bottom sprites. The true argument lets UpgradeFlower
		/// raise the level itself. The state then returns to EMPTY and the grid is shown.
		/// </summary>
		void OnUpgradeFlower()
		{
			O_Flower tmpFlower = flowerObject[nowSelectFlower];
			Sprite tmpSprite;
			int tmpLv = tmpFlower.lv + 1;
			// Even chance between the two bottom-sprite variants of the next level.
			if (Random.Range(0, 2) == 0)
				tmpSprite = flowerBottomSprite1[tmpLv];
			else
				tmpSprite = flowerBottomSprite2[tmpLv];

			switch (tmpFlower.kind)
			{
				case CANNON_KIND.FAST:
                    tmpFlower.UpgradeFlower(fastFlowerTopSprite[tmpLv], tmpSprite, true);
					break;
				case CANNON_KIND.BACK:
                    tmpFlower.UpgradeFlower(backFlowerTopSprite[tmpLv], tmpSprite, true);
					break;
				case CANNON_KIND.POISON:
                    tmpFlower.UpgradeFlower(poisonFlowerTopSprite[tmpLv], tmpSprite, true);
					break;
				case CANNON_KIND.SPLASH:
                    tmpFlower.UpgradeFlower(splashFlowerTopSprite[tmpLv], tmpSprite, true);
					break;
				case CANNON_KIND.AGGRO:
                    tmpFlower.UpgradeFlower(aggroFlowerTopSprite[tmpLv], tmpSprite, true);
					break;
				case CANNON_KIND.LINE:
                    tmpFlower.UpgradeFlower(lineFlowerTopSprite[tmpLv], tmpSprite, true);
					break;
			}

			// Also resets clickState to EMPTY and redraws the grid fully opaque.
			ClickActiveGrid(true);
		}
		/// <summary>
		/// Heals the flower at nowSelectFlower, then returns to the EMPTY state with the grid
		/// shown.
		/// </summary>
		void OnHealFlower()
		{
			O_Flower tmpFlower = flowerObject[nowSelectFlower];
			tmpFlower.HealFlower();

			ClickActiveGrid(true);
		}

		/// <summary>
		/// Runs the EMPTY-state selection for a given cell without the type check. A cell with no
		/// flower throws KeyNotFoundException at the lookup.
		/// </summary>
		public void TutorialSelect(GridPoint2 point)
		{
			O_SetCell cell = grid[point];
			GameObject tmpFlowerObject = flowerObject[point].gameObject;
			nowSelectFlower = point;
			M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, tmpFlowerObject);
			pickFlower = cell.cannonType;
			FlowerObjectLayerInit();
			FlowerObjectLayerSelect(tmpFlowerObject);
			if (cell.cannonType == CANNON_KIND.LINE)
				nowMoveFlower = flowerObject[point];
		}
		/// <summary>
		/// Runs the general create click for a given cell without the IsSettable check; pickFlower
		/// must already hold the kind to place.
		/// </summary>
		public void TutorialCreate(GridPoint2 point)
		{
			O_SetCell tmpGrid = grid[point];
			M_SoundManager.Instance.flowerCreate.Play();
			nowCreateFlower = point;
			// nowCreateFlower is set first, because the flowerObject[point] reads below find the
			// flower that OnSetFlowerGrid keys under it during this post.
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER, this, new Vector3(GridMap.GridToWorld(point).x, GridMap.GridToWorld(point).y, SettingVar.FLOWER_POSITION_STANDARD * point.Y));
			tmpGrid.SetState(false);
			tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
			ResetSettable(false);

			M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);
			ClickActiveGrid(true);
			FlowerObjectLayerInit();
			FlowerObjectLayerSelect(flowerObject[point].gameObject);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, flowerObject[point].gameObject);
			SelectGridAlphaControl(point);
		}
		/// <summary>
		/// Runs the first-end LINE click for a given cell. The second end has to come through
		/// TutorialCreateSecondWhite, because OnClickGrid ignores clicks during the tutorial.
		/// </summary>
		public void TutorialCreateFirstWhite(GridPoint2 point)
		{
			O_SetCell tmpGrid = grid[point];
			isCreateNowWhite = true;
			M_SoundManager.Instance.flowerCreate.Play();
			nowCreateFlower = point;
			firstWhiteFlower = point;
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, this, new Vector3(GridMap.GridToWorld(point).x, GridMap.GridToWorld(point).y, SettingVar.FLOWER_POSITION_STANDARD * point.Y));
			tmpGrid.SetState(false);
			tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
			clickState = ClickState.WHITE_FLOWER_END;
			// Level 0 decides how far the arms reach for a new line.
			RenewGridWhite(point, 0);
			flowerObject[firstWhiteFlower].whiteFlowerGrid.Add(point);
			flowerObject[firstWhiteFlower].whiteFlowerEndGrid.Add(point);
			FlowerObjectLayerInit();
			FlowerObjectLayerSelect(flowerObject[point].gameObject);
			SelectGridAlphaControl(point);
		}
		/// <summary>
		/// Runs the second-end LINE click for a given cell, filling the cells between
		/// firstWhiteFlower and point as in the WHITE_FLOWER_END branch.
		/// </summary>
		public void TutorialCreateSecondWhite(GridPoint2 point)
		{
			O_SetCell tmpGrid = grid[point];
			O_Flower tmpFlower = flowerObject[firstWhiteFlower];
			isCreateNowWhite = false;
			M_SoundManager.Instance.flowerCreate.Play();
			tmpFlower.flowerRange = 1;
			if (firstWhiteFlower.X == point.X)
			{
				if (firstWhiteFlower.Y > point.Y)
				{
					for (int i = point.Y + 1; i < firstWhiteFlower.Y; ++i)
					{
						grid[new GridPoint2(point.X, i)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						grid[new GridPoint2(point.X, i)].SetState(false);
						flowerObject.Add(new GridPoint2(point.X, i), flowerObject[firstWhiteFlower]);
						tmpFlower.whiteFlowerGrid.Add(new GridPoint2(point.X, i));
						tmpFlower.flowerRange++;
					}
				}
				else
				{
					for (int i = firstWhiteFlower.Y + 1; i < point.Y; ++i)
					{
						grid[new GridPoint2(point.X, i)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						grid[new GridPoint2(point.X, i)].SetState(false);
						flowerObject.Add(new GridPoint2(point.X, i), flowerObject[firstWhiteFlower]);
						tmpFlower.whiteFlowerGrid.Add(new GridPoint2(point.X, i));
						tmpFlower.flowerRange++;
					}
				}
				tmpFlower.isWidth = false;
			}
			else
			{
				if (firstWhiteFlower.X > point.X)
				{
					for (int i = point.X + 1; i < firstWhiteFlower.X; ++i)
					{
						grid[new GridPoint2(i, point.Y)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						grid[new GridPoint2(i, point.Y)].SetState(false);
						flowerObject.Add(new GridPoint2(i, point.Y), flowerObject[firstWhiteFlower]);
						tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, point.Y));
						tmpFlower.flowerRange++;
					}
				}
				else
				{
					for (int i = firstWhiteFlower.X + 1; i < point.X; ++i)
					{
						grid[new GridPoint2(i, point.Y)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						grid[new GridPoint2(i, point.Y)].SetState(false);
						flowerObject.Add(new GridPoint2(i, point.Y), flowerObject[firstWhiteFlower]);
						tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, point.Y));
						tmpFlower.flowerRange++;
					}
				}
				tmpFlower.isWidth = true;
			}

			tmpFlower.flowerRange++;
			tmpFlower.whiteFlowerGrid.Add(point);
			flowerObject[firstWhiteFlower].whiteFlowerEndGrid.Add(point);
			flowerObject.Add(point, flowerObject[firstWhiteFlower]);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);

			M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND, this, GridMap.GridToWorld(point));
			tmpGrid.SetState(false);
			tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
			ResetSettable(false);
			ClickActiveGrid(true);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
			nowMoveFlower = flowerObject[point];
			M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flowerObject[firstWhiteFlower].gameObject);
			FlowerObjectLayerInit();
			FlowerObjectAndGrid tmp = new FlowerObjectAndGrid(flowerObject[point].gameObject, point, 0);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_ACTIVE, this, tmp);
			FlowerObjectLayerInit();
			FlowerObjectLayerSelect(flowerObject[point].gameObject);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, flowerObject[point].gameObject);
			SelectGridAlphaControl(point);
			nowSelectFlower = point;
		}
		/// <summary>
		/// Runs the extend-and-upgrade LINE click for a given cell, as in the WHITE_FLOWER_UPGRADE
		/// branch; nowSelectFlower and nowMoveFlower must name the same line.
		/// </summary>
		public void TutorialUpgradeWhite(GridPoint2 point)
		{
			O_SetCell tmpGrid = grid[point];
			GameObject selectWhiteFlower = flowerObject[nowSelectFlower].gameObject;
			tmpGrid.SetState(false);
			tmpGrid.SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
			GridPoint2 nearEnd;
			GridPoint2 farEnd;
			// The end farther from point is kept as farEnd. The nearer end becomes
			// nearEnd, is dropped from the end list, and point replaces it.
			if (Vector2.Distance(grid[point].transform.position, grid[selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[0]].transform.position) > Vector2.Distance(grid[point].transform.position, grid[selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[1]].transform.position))
			{
				nearEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[1];
				farEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[0];
			}
			else
			{
				nearEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[0];
				farEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[1];
			}
			// Collapses the flower onto the new end: both children and both line points move to
			// that cell, and the colliders are turned off until the SET_MOVE_WHITE_FLOWER_OBJECT
			// listener handles it.
			selectWhiteFlower.transform.position = tmpGrid.transform.position;
			selectWhiteFlower.transform.GetChild(0).position = tmpGrid.transform.position;
			selectWhiteFlower.transform.GetChild(1).position = tmpGrid.transform.position;
			selectWhiteFlower.transform.GetChild(0).rotation = Quaternion.identity;
			selectWhiteFlower.transform.GetChild(1).rotation = Quaternion.identity;
			selectWhiteFlower.GetComponent<LineRenderer>().SetPosition(0, new Vector3(tmpGrid.transform.position.x, tmpGrid.transform.position.y, 0));
			selectWhiteFlower.GetComponent<LineRenderer>().SetPosition(1, new Vector3(tmpGrid.transform.position.x, tmpGrid.transform.position.y, 0));
			selectWhiteFlower.GetComponent<BoxCollider2D>().enabled = false;
			selectWhiteFlower.GetComponent<EdgeCollider2D>().enabled = false;
			M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, this, selectWhiteFlower);

			// Expected to be the same O_Flower as selectWhiteFlower; the selection paths set
			// nowMoveFlower together with nowSelectFlower for LINE cells.
			O_Flower whiteLine = nowMoveFlower;
			if (whiteLine.isWidth)
			{
				// Fills the cells strictly between nearEnd and point. For example, nearEnd (5,2)
				// and point (7,2) add (6,2), and with the +1 for point below, flowerRange grows by
				// 2.
				if (point.X > nearEnd.X)
				{
					for (int i = nearEnd.X + 1; i < point.X; ++i)
					{
						GridPoint2 tmpPoint = new GridPoint2(i, point.Y);
						whiteLine.whiteFlowerGrid.Add(tmpPoint);
						flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
						grid[tmpPoint].SetState(false);
						grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
						whiteLine.flowerRange++;
					}
				}
				else
				{
					for (int i = point.X + 1; i < nearEnd.X; ++i)
					{
						GridPoint2 tmpPoint = new GridPoint2(i, point.Y);
						whiteLine.whiteFlowerGrid.Add(tmpPoint);
						flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
						grid[tmpPoint].SetState(false);
						grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
						whiteLine.flowerRange++;
					}
				}
			}
			else
			{
				if (point.Y > nearEnd.Y)
				{
					for (int i = nearEnd.Y + 1; i < point.Y; ++i)
					{
						GridPoint2 tmpPoint = new GridPoint2(point.X, i);
						whiteLine.whiteFlowerGrid.Add(tmpPoint);
						flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
						grid[tmpPoint].SetState(false);
						grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
						whiteLine.flowerRange++;
					}
				}
				else
				{
					for (int i = point.Y + 1; i < nearEnd.Y; ++i)
					{
						GridPoint2 tmpPoint = new GridPoint2(point.X, i);
						whiteLine.whiteFlowerGrid.Add(tmpPoint);
						flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
						grid[tmpPoint].SetState(false);
						grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
						whiteLine.flowerRange++;
					}
				}
			}

			// This +1 counts the new end cell.
			whiteLine.flowerRange++;
			// Drops the replaced end; List.Remove takes out the first equal entry only.
			whiteLine.whiteFlowerEndGrid.Remove(nearEnd);
			whiteLine.whiteFlowerGrid.Add(point);
			whiteLine.whiteFlowerEndGrid.Add(point);
			flowerObject.Add(point, selectWhiteFlower.GetComponent<O_Flower>());

			// The far end's world position is sent, since it stays the other end of the line.
			M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND, this, GridMap.GridToWorld(farEnd));
			ResetSettable(false);
			ClickActiveGrid(true);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
			FlowerObjectLayerInit();
			// nowSelectFlower still names a cell of this line, so the lookup inside finds the same
			// flower to upgrade.
			OnUpgradeFlower();
			M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WATER_TEXT, this);
			M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flowerObject[point].gameObject);

			GameObject tmpFlowerObject = flowerObject[point].gameObject;
			nowSelectFlower = point;
			M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, tmpFlowerObject);
			// The cell was just given the LINE type, so pickFlower becomes LINE.
			pickFlower = tmpGrid.cannonType;
			FlowerObjectLayerInit();
			FlowerObjectLayerSelect(tmpFlowerObject);
		}

		/// <summary>
		/// Ignored entirely in the tutorial. Otherwise the branch is chosen by clickState, and the
		/// state changes inside a branch only take effect on the next click.
		/// </summary>
		void OnClickGrid(GridPoint2 point)
		{
			if (!isTutorial)
			{
				// Creates a flower of pickFlower's kind on a settable cell; a click on any other
				// cell does nothing and keeps the state.
				if (clickState == ClickState.GENERAL_FLOWER_PICK)
				{
					O_SetCell cell = grid[point];
					if (cell.IsSettable)
					{
						M_SoundManager.Instance.flowerCreate.Play();
						// nowCreateFlower is set before the post because OnSetFlowerGrid keys the
						// new flower under it, and flowerObject[point] is read right after.
						nowCreateFlower = point;
						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER, this, new Vector3(GridMap.GridToWorld(point).x, GridMap.GridToWorld(point).y, SettingVar.FLOWER_POSITION_STANDARD * point.Y));
						cell.SetState(false);
						cell.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						// Runs after the cell gets its type, so the new flower's cell is no longer
						// EMPTY and is skipped.
						ResetSettable(false);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);

						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);
						// Returns the state to EMPTY, so the next click selects instead of
						// creating again.
						ClickActiveGrid(true);
						FlowerObjectLayerInit();
						FlowerObjectLayerSelect(flowerObject[point].gameObject);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, flowerObject[point].gameObject);
						SelectGridAlphaControl(point);
					}
				}
				else if (clickState == ClickState.WHITE_FLOWER_PICK)
				{
					O_SetCell tmpGrid = grid[point];
					if (tmpGrid.IsSettable)
					{
						isCreateNowWhite = true;
						M_SoundManager.Instance.flowerCreate.Play();
						nowCreateFlower = point;
						firstWhiteFlower = point;
						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_FIRST, this, new Vector3(GridMap.GridToWorld(point).x, GridMap.GridToWorld(point).y, SettingVar.FLOWER_POSITION_STANDARD * point.Y));
						tmpGrid.SetState(false);
						tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						// The next click has to be the second end.
						clickState = ClickState.WHITE_FLOWER_END;
						RenewGridWhite(point, 0);
						flowerObject[firstWhiteFlower].whiteFlowerGrid.Add(point);
						flowerObject[firstWhiteFlower].whiteFlowerEndGrid.Add(point);
						FlowerObjectLayerInit();
						FlowerObjectLayerSelect(flowerObject[point].gameObject);
						SelectGridAlphaControl(point);
					}
				}
				else if (clickState == ClickState.WHITE_FLOWER_END)
				{
					O_SetCell tmpGrid = grid[point];
					O_Flower tmpFlower = flowerObject[firstWhiteFlower];
					if (tmpGrid.IsSettable)
					{
						isCreateNowWhite = false;
						M_SoundManager.Instance.flowerCreate.Play();
						// Same count as the load path: 1 for the first end, one per in-between
						// cell, and one for point.
						tmpFlower.flowerRange = 1;
						if (firstWhiteFlower.X == point.X)
						{
							if (firstWhiteFlower.Y > point.Y)
							{
								for (int i = point.Y + 1; i < firstWhiteFlower.Y; ++i)
								{
									grid[new GridPoint2(point.X, i)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(point.X, i)].SetState(false);
									flowerObject.Add(new GridPoint2(point.X, i), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(point.X, i));
									tmpFlower.flowerRange++;
								}
							}
							else
							{
								for (int i = firstWhiteFlower.Y + 1; i < point.Y; ++i)
								{
									grid[new GridPoint2(point.X, i)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(point.X, i)].SetState(false);
									flowerObject.Add(new GridPoint2(point.X, i), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(point.X, i));
									tmpFlower.flowerRange++;
								}
							}
							tmpFlower.isWidth = false;
						}
						else
						{
							if (firstWhiteFlower.X > point.X)
							{
								for (int i = point.X + 1; i < firstWhiteFlower.X; ++i)
								{
									grid[new GridPoint2(i, point.Y)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(i, point.Y)].SetState(false);
									flowerObject.Add(new GridPoint2(i, point.Y), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, point.Y));
									tmpFlower.flowerRange++;
								}
							}
							else
							{
								for (int i = firstWhiteFlower.X + 1; i < point.X; ++i)
								{
									grid[new GridPoint2(i, point.Y)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(i, point.Y)].SetState(false);
									flowerObject.Add(new GridPoint2(i, point.Y), flowerObject[firstWhiteFlower]);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, point.Y));
									tmpFlower.flowerRange++;
								}
							}
							tmpFlower.isWidth = true;
						}

						// This +1 counts point, the second end.
						tmpFlower.flowerRange++;
						tmpFlower.whiteFlowerGrid.Add(point);
						flowerObject[firstWhiteFlower].whiteFlowerEndGrid.Add(point);
						// Keyed after the loops because the fill loops leave point out; adding it
						// earlier would make this Add throw.
						flowerObject.Add(point, flowerObject[firstWhiteFlower]);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);


						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_WHITE_FLOWER_SECOND, this, GridMap.GridToWorld(point));
						tmpGrid.SetState(false);
						tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						ResetSettable(false);
						ClickActiveGrid(true);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
						// The new line becomes the current LINE flower, for move and extend clicks
						// that follow.
						nowMoveFlower = flowerObject[point];
						M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flowerObject[firstWhiteFlower].gameObject);
						FlowerObjectLayerInit();
						// The third argument is 0 here, while the create and move paths pass
						// FIRST_FLOWER_HP.
						FlowerObjectAndGrid tmp = new FlowerObjectAndGrid(flowerObject[point].gameObject, point, 0);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.GUIDE_ACTIVE, this, tmp);
						FlowerObjectLayerInit();
						FlowerObjectLayerSelect(flowerObject[point].gameObject);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, flowerObject[point].gameObject);
						SelectGridAlphaControl(point);
					}
					else
					{
						isCreateNowWhite = false;
						ResetSettable(false);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.DESTROY_FLOWER, this, flowerObject[firstWhiteFlower].gameObject);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);
						flowerObject.Remove(firstWhiteFlower);
						FlowerObjectLayerInit();
						grid[firstWhiteFlower].SetState(false);
						grid[firstWhiteFlower].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
						clickState = ClickState.EMPTY;
					}
				}
				else if (clickState == ClickState.MOVE_WHITE_FLOWER_END)
				{
					O_SetCell tmpGrid = grid[point];
					O_Flower tmpFlower = nowMoveFlower;
					if (tmpGrid.IsSettable)
					{
						tmpFlower.flowerRange = 1;
						if (firstWhiteFlower.X == point.X)
						{
							if (firstWhiteFlower.Y > point.Y)
							{
								for (int i = point.Y + 1; i < firstWhiteFlower.Y; ++i)
								{
									grid[new GridPoint2(point.X, i)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(point.X, i)].SetState(false);
									flowerObject.Add(new GridPoint2(point.X, i), nowMoveFlower);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(point.X, i));
									tmpFlower.flowerRange++;
								}
							}
							else
							{
								for (int i = firstWhiteFlower.Y + 1; i < point.Y; ++i)
								{
									grid[new GridPoint2(point.X, i)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(point.X, i)].SetState(false);
									flowerObject.Add(new GridPoint2(point.X, i), nowMoveFlower);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(point.X, i));
									tmpFlower.flowerRange++;
								}
							}
							tmpFlower.isWidth = false;
						}
						else
						{
							if (firstWhiteFlower.X > point.X)
							{
								for (int i = point.X + 1; i < firstWhiteFlower.X; ++i)
								{
									grid[new GridPoint2(i, point.Y)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(i, point.Y)].SetState(false);
									flowerObject.Add(new GridPoint2(i, point.Y), nowMoveFlower);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, point.Y));
									tmpFlower.flowerRange++;
								}
							}
							else
							{
								for (int i = firstWhiteFlower.X + 1; i < point.X; ++i)
								{
									grid[new GridPoint2(i, point.Y)].SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
									grid[new GridPoint2(i, point.Y)].SetState(false);
									flowerObject.Add(new GridPoint2(i, point.Y), nowMoveFlower);
									tmpFlower.whiteFlowerGrid.Add(new GridPoint2(i, point.Y));
									tmpFlower.flowerRange++;
								}
							}
							tmpFlower.isWidth = true;
						}

						tmpFlower.flowerRange++;
						tmpFlower.whiteFlowerGrid.Add(point);
						tmpFlower.whiteFlowerEndGrid.Add(point);
						flowerObject.Add(point, nowMoveFlower);


						M_EventManager.Instance.PostNotification(EVENT_TYPE.MOVE_WHITE_FLOWER_SECOND, this, GridMap.GridToWorld(point));
						tmpGrid.SetState(false);
						tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
						ResetSettable(false);
						ClickActiveGrid(true);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
						FlowerObjectLayerInit();
						M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flowerObject[point].gameObject);
					}
				}
				else if (clickState == ClickState.EMPTY)
				{
					O_SetCell tmpGrid = grid[point];
					if (tmpGrid.cannonType != CANNON_KIND.EMPTY && tmpGrid.cannonType != CANNON_KIND.MOTHER)
					{
						GameObject tmpFlowerObject = flowerObject[point].gameObject;
						nowSelectFlower = point;
						M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, tmpFlowerObject);
						pickFlower = tmpGrid.cannonType;
						FlowerObjectLayerInit();
						FlowerObjectLayerSelect(tmpFlowerObject);
						// Any cell of a line selects that line as the current LINE flower.
						if (tmpGrid.cannonType == CANNON_KIND.LINE)
							nowMoveFlower = flowerObject[point];
					}
					else if (tmpGrid.cannonType == CANNON_KIND.MOTHER)
					{
						M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_MOTHER, this);
						FlowerObjectLayerInit();
					}
				}
				else if (clickState == ClickState.MOVE_FLOWER)
				{
					O_SetCell tmpGrid = grid[point];
					O_SetCell movingGrid = grid[nowSelectFlower];
					GameObject movingFlowerObject = flowerObject[nowSelectFlower].gameObject;
					if (movingGrid.cannonType != CANNON_KIND.LINE)
					{
						if (tmpGrid.IsSettable)
						{
							// Scales in from zero over 0.1 seconds with DOTween, and lands at a
							// random offset of up to FLOWER_RANDOM_MOVE_RANGE on x and y from the
							// cell centre.
							movingFlowerObject.transform.localScale = Vector3.zero;
							movingFlowerObject.transform.DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.1f);
							movingFlowerObject.transform.position = new Vector3(Random.Range(tmpGrid.transform.position.x - SettingVar.FLOWER_RANDOM_MOVE_RANGE, tmpGrid.transform.position.x + SettingVar.FLOWER_RANDOM_MOVE_RANGE), Random.Range(tmpGrid.transform.position.y - SettingVar.FLOWER_RANDOM_MOVE_RANGE, tmpGrid.transform.position.y + SettingVar.FLOWER_RANDOM_MOVE_RANGE), tmpGrid.transform.position.z);
							ClickActiveGrid(true);
							tmpGrid.SetState(false);
							tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
							// The old cell is emptied before ResetSettable(false), so the reset
							// also turns it off with the inactive sprite.
							grid[nowSelectFlower].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
							ResetSettable(false);
							M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);

							flowerObject[nowSelectFlower].flowerGrid = point;
							// The new key is added before the old one is removed, because
							// flowerObject[nowSelectFlower] has to be read to add it.
							flowerObject.Add(point, flowerObject[nowSelectFlower]);
							flowerObject[point].grid = point;
							flowerObject.Remove(nowSelectFlower);

							FlowerObjectAndGrid tmp = new FlowerObjectAndGrid(flowerObject[point].gameObject, point, SettingVar.FIRST_FLOWER_HP);
							M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAUGE, this, tmp);
						}
						else
						{
							clickState = ClickState.EMPTY;
							ResetSettable(false);
						}
					}
					else if (movingGrid.cannonType == CANNON_KIND.LINE)
					{
						if (tmpGrid.IsSettable)
						{
							flowerObject.Add(point, flowerObject[nowSelectFlower]);
							nowCreateFlower = point;
							firstWhiteFlower = point;
							tmpGrid.SetState(false);
							tmpGrid.SetType(pickFlower, gridFlowerSprite[(int)pickFlower]);
							clickState = ClickState.MOVE_WHITE_FLOWER_END;
							List<GridPoint2> tmpGridPointList = movingFlowerObject.GetComponent<O_Flower>().whiteFlowerGrid;
							// The line's old cells are emptied and lit first; RenewGridWhite then
							// turns off every empty cell and relights only the arms from the new
							// end at the flower's level.
							for (int i = tmpGridPointList.Count - 1; i >= 0; --i)
							{
								grid[tmpGridPointList[i]].SetState(true);
								grid[tmpGridPointList[i]].SetType(CANNON_KIND.EMPTY, gridActiveSprite);
							}
							RenewGridWhite(point, movingFlowerObject.GetComponent<O_Flower>().lv);
							M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
							nowMoveFlower = movingFlowerObject.GetComponent<O_Flower>();
							nowMoveFlower.flowerGrid = point;
							nowMoveFlower.grid = point;
							// Walks backwards so RemoveAt keeps the remaining indices valid.
							// tmpGridPointList is the flower's own list, so whiteFlowerGrid is
							// empty when the loop ends.
							for (int i = tmpGridPointList.Count - 1; i >= 0; --i)
							{
								flowerObject.Remove(tmpGridPointList[i]);
								tmpGridPointList.RemoveAt(i);
							}
							// With both lists cleared, the new first end is recorded as the only
							// covered cell and the only end.
							nowMoveFlower.whiteFlowerEndGrid.Clear();
							nowMoveFlower.whiteFlowerGrid.Add(point);
							nowMoveFlower.whiteFlowerEndGrid.Add(point);
							movingFlowerObject.transform.position = tmpGrid.transform.position;
							// Child 0 scales in over 0.2 seconds. Child 1 is left at zero scale
							// here.
							movingFlowerObject.transform.GetChild(0).localScale = Vector3.zero;
							movingFlowerObject.transform.GetChild(0).DOScale(SettingVar.FIRST_FLOWER_SCALE, 0.2f);
							movingFlowerObject.transform.GetChild(1).localScale = Vector3.zero;
							movingFlowerObject.transform.GetChild(0).position = tmpGrid.transform.position;
							movingFlowerObject.transform.GetChild(1).position = tmpGrid.transform.position;
							movingFlowerObject.transform.GetChild(0).rotation = Quaternion.identity;
							movingFlowerObject.transform.GetChild(1).rotation = Quaternion.identity;
							movingFlowerObject.GetComponent<LineRenderer>().SetPosition(0, new Vector3(tmpGrid.transform.position.x, tmpGrid.transform.position.y, 0));
							movingFlowerObject.GetComponent<LineRenderer>().SetPosition(1, new Vector3(tmpGrid.transform.position.x, tmpGrid.transform.position.y, 0));
							movingFlowerObject.GetComponent<BoxCollider2D>().enabled = false;
							movingFlowerObject.GetComponent<EdgeCollider2D>().enabled = false;
							M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, this, movingFlowerObject);
							FlowerObjectAndGrid tmp = new FlowerObjectAndGrid(flowerObject[point].gameObject, point, SettingVar.FIRST_FLOWER_HP);
							M_EventManager.Instance.PostNotification(EVENT_TYPE.CHANGE_GAUGE, this, tmp);
						}
						else if (flowerObject.ContainsKey(point) && movingFlowerObject == flowerObject[point].gameObject)
                        {
                            FlowerObjectLayerSelect(flowerObject[point].gameObject);
                        }
						else
						{
							clickState = ClickState.EMPTY;
							ResetSettable(false);
						}
					}
				}
				else if (clickState == ClickState.WHITE_FLOWER_UPGRADE)
				{
					O_SetCell tmpGrid = grid[point];
					if (tmpGrid.IsSettable)
					{
						GameObject selectWhiteFlower = flowerObject[nowSelectFlower].gameObject;
						tmpGrid.SetState(false);
						tmpGrid.SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
						GridPoint2 nearEnd;
						GridPoint2 farEnd;
						// Measures world distance from the click to each end, and treats the
						// closer end as the one being extended.
						if (Vector2.Distance(grid[point].transform.position, grid[selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[0]].transform.position) > Vector2.Distance(grid[point].transform.position, grid[selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[1]].transform.position))
						{
							nearEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[1];
							farEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[0];
						}
						else
						{
							nearEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[0];
							farEnd = selectWhiteFlower.GetComponent<O_Flower>().whiteFlowerEndGrid[1];
						}
						selectWhiteFlower.transform.position = tmpGrid.transform.position;
						selectWhiteFlower.transform.GetChild(0).position = tmpGrid.transform.position;
						selectWhiteFlower.transform.GetChild(1).position = tmpGrid.transform.position;
						selectWhiteFlower.transform.GetChild(0).rotation = Quaternion.identity;
						selectWhiteFlower.transform.GetChild(1).rotation = Quaternion.identity;
						selectWhiteFlower.GetComponent<LineRenderer>().SetPosition(0, new Vector3(tmpGrid.transform.position.x, tmpGrid.transform.position.y, 0));
						selectWhiteFlower.GetComponent<LineRenderer>().SetPosition(1, new Vector3(tmpGrid.transform.position.x, tmpGrid.transform.position.y, 0));
						selectWhiteFlower.GetComponent<BoxCollider2D>().enabled = false;
						selectWhiteFlower.GetComponent<EdgeCollider2D>().enabled = false;
						M_EventManager.Instance.PostNotification(EVENT_TYPE.SET_MOVE_WHITE_FLOWER_OBJECT, this, selectWhiteFlower);

						O_Flower whiteLine = nowMoveFlower;
						if (whiteLine.isWidth)
						{
							if (point.X > nearEnd.X)
							{
								for (int i = nearEnd.X + 1; i < point.X; ++i)
								{
									GridPoint2 tmpPoint = new GridPoint2(i, point.Y);
									whiteLine.whiteFlowerGrid.Add(tmpPoint);
									flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
									grid[tmpPoint].SetState(false);
									grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									whiteLine.flowerRange++;
								}
							}
							else
							{
								for (int i = point.X + 1; i < nearEnd.X; ++i)
								{
									GridPoint2 tmpPoint = new GridPoint2(i, point.Y);
									whiteLine.whiteFlowerGrid.Add(tmpPoint);
									flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
									grid[tmpPoint].SetState(false);
									grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									whiteLine.flowerRange++;
								}
							}
						}
						else
						{
							if (point.Y > nearEnd.Y)
							{
								for (int i = nearEnd.Y + 1; i < point.Y; ++i)
								{
									GridPoint2 tmpPoint = new GridPoint2(point.X, i);
									whiteLine.whiteFlowerGrid.Add(tmpPoint);
									flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
									grid[tmpPoint].SetState(false);
									grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									whiteLine.flowerRange++;
								}
							}
							else
							{
								for (int i = point.Y + 1; i < nearEnd.Y; ++i)
								{
									GridPoint2 tmpPoint = new GridPoint2(point.X, i);
									whiteLine.whiteFlowerGrid.Add(tmpPoint);
									flowerObject.Add(tmpPoint, selectWhiteFlower.GetComponent<O_Flower>());
									grid[tmpPoint].SetState(false);
									grid[tmpPoint].SetType(CANNON_KIND.LINE, gridFlowerSprite[(int)CANNON_KIND.LINE]);
									whiteLine.flowerRange++;
								}
							}
						}

						// One more for the new end cell.
						whiteLine.flowerRange++;
						whiteLine.whiteFlowerEndGrid.Remove(nearEnd);
						whiteLine.whiteFlowerGrid.Add(point);
						whiteLine.whiteFlowerEndGrid.Add(point);
						flowerObject.Add(point, selectWhiteFlower.GetComponent<O_Flower>());
						
						M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WHITE_FLOWER_SECOND, this, GridMap.GridToWorld(farEnd));
						ResetSettable(false);
						ClickActiveGrid(true);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.ACTIVE_GRID, this, false);
						FlowerObjectLayerInit();
						OnUpgradeFlower();
						M_EventManager.Instance.PostNotification(EVENT_TYPE.UPGRADE_WATER_TEXT, this);
						M_EventManager.Instance.PostNotification(EVENT_TYPE.RENEW_WHITE_GAUGE_POSITION, this, flowerObject[point].gameObject);

						GameObject tmpFlowerObject = flowerObject[point].gameObject;
						nowSelectFlower = point;
						M_EventManager.Instance.PostNotification(EVENT_TYPE.SELECT_FLOWER, this, tmpFlowerObject);
						pickFlower = tmpGrid.cannonType;
						FlowerObjectLayerInit();
						FlowerObjectLayerSelect(tmpFlowerObject);
					}
					else
					{
						clickState = ClickState.EMPTY;
						ResetSettable(false);
					}
				}
			}
		}
		#endregion

		#region GridInherent Functions
		/// <summary>
		/// Drops a line whose first end is placed but whose second end is not; outside that window
		/// it does nothing.
		/// </summary>
		public void CancelWhiteFlower()
		{
			if (isCreateNowWhite)
			{
				isCreateNowWhite = false;
				ResetSettable(false);
				M_EventManager.Instance.PostNotification(EVENT_TYPE.DESTROY_FLOWER, this, flowerObject[firstWhiteFlower].gameObject);
				M_EventManager.Instance.PostNotification(EVENT_TYPE.CREATE_FLOWER_SEND_UI, this);
				flowerObject.Remove(firstWhiteFlower);
				FlowerObjectLayerInit();
				grid[firstWhiteFlower].SetState(false);
				grid[firstWhiteFlower].SetType(CANNON_KIND.EMPTY, gridInactiveSprite);
				clickState = ClickState.EMPTY;
			}
		}
		/// <summary>
		/// Marks every cell settable; types and sprites are left unchanged.
		/// </summary>
		public void Reset()
		{
			foreach (var cell in grid)
			{
				O_SetCell tmpCell = cell.cell;
				tmpCell.SetState(true);
			}
		}
		/// <summary>
		/// Only EMPTY cells change: true lights them as settable with the active sprite, false
		/// makes them unsettable with the inactive sprite. Occupied and mother cells keep their
		/// state.
		/// </summary>
		public void ResetSettable(bool isActive)
		{
			foreach (var cell in grid)
			{
				O_SetCell tmpCell = cell.cell;
				if (tmpCell.cannonType == CANNON_KIND.EMPTY)
				{
					tmpCell.SetState(isActive);
					if (isActive)
					{
						tmpCell.SetType(tmpCell.cannonType, gridActiveSprite);
						tmpCell.SetState(true);
					}else
					{
						tmpCell.SetType(tmpCell.cannonType, gridInactiveSprite);
						tmpCell.SetState(false);
					}
				}
			}
		}
		/// <summary>
		/// Turns off every empty cell, then lights the empty cells on the four arms from point, up
		/// to CANNON_LINE_LEVEL[lv] cells each. Each arm stops at the grid edge or the first
		/// occupied cell. For example, an entry of 2 at (2,3) lights (2,4), (2,5), (2,2), (2,1),
		/// (3,3), (4,3), (1,3) and (0,3) if all are empty.
		/// </summary>
		void RenewGridWhite(GridPoint2 point, int lv)
		{
			ResetSettable(false);
			for (int i = 1; i <= SettingVar.CANNON_LINE_LEVEL[lv]; ++i)
			{
				if (point.Y + i >= SettingVar.GRID_HEIGHT)
					break;
				O_SetCell cell = grid[new GridPoint2(point.X, point.Y + i)];
				if (cell.cannonType != CANNON_KIND.EMPTY)
					break;
				cell.SetState(true);
				cell.SetType(cell.cannonType, gridActiveSprite);
			}
			for (int i = 1; i <= SettingVar.CANNON_LINE_LEVEL[lv]; ++i)
			{
				if (point.Y - i < 0)
					break;
				O_SetCell cell = grid[new GridPoint2(point.X, point.Y - i)];
				if (cell.cannonType != CANNON_KIND.EMPTY)
					break;
				cell.SetState(true);
				cell.SetType(cell.cannonType, gridActiveSprite);
			}
			for (int i = 1; i <= SettingVar.CANNON_LINE_LEVEL[lv]; ++i)
			{
				if (point.X + i >= SettingVar.GRID_WIDTH)
					break;
				O_SetCell cell = grid[new GridPoint2(point.X + i, point.Y)];
				if (cell.cannonType != CANNON_KIND.EMPTY)
					break;
				cell.SetState(true);
				cell.SetType(cell.cannonType, gridActiveSprite);
			}
			for (int i = 1; i <= SettingVar.CANNON_LINE_LEVEL[lv]; ++i)
			{
				if (point.X - i < 0)
					break;
				O_SetCell cell = grid[new GridPoint2(point.X - i, point.Y)];
				if (cell.cannonType != CANNON_KIND.EMPTY)
					break;
				cell.SetState(true);
				cell.SetType(cell.cannonType, gridActiveSprite);
			}
		}
		#endregion
		#region Public Functions

		/// <summary>
		/// What the next grid click means; OnClickGrid has a branch for each value it acts on.
		/// </summary>
		public enum ClickState
		{
			EMPTY, GENERAL_FLOWER_PICK, WHITE_FLOWER_PICK, WHITE_FLOWER_END, MOVE_WHITE_FLOWER_END, MOVE_FLOWER, INACTIVE, WHITE_FLOWER_UPGRADE,
		}
		/// <summary>
		/// Takes the kind as an int for UI callers. The PICK_FLOWER post reaches this class's own
		/// listener, which sets pickFlower. LINE starts the two-end flow; any other kind a
		/// single-cell create. Every empty cell is lit.
		/// </summary>
		public void ClickPickFlower(int cannonKind)
		{
			M_EventManager.Instance.PostNotification(EVENT_TYPE.PICK_FLOWER, this, (CANNON_KIND)cannonKind);
			if (cannonKind == (int)CANNON_KIND.LINE)
				clickState = ClickState.WHITE_FLOWER_PICK;
			else
				clickState = ClickState.GENERAL_FLOWER_PICK;
			ResetSettable(true);
		}
		/// <summary>
		/// Always returns clickState to EMPTY. True resets flower layering, makes every cell opaque
		/// white and shows this renderer. False switches to the cannon layering unless the game is
		/// over, makes the cells transparent and hides the renderer.
		/// </summary>
		public void ClickActiveGrid(bool isActive)
		{
			clickState = ClickState.EMPTY;
			if (isActive)
			{
				FlowerObjectLayerInit();
				foreach (var cell in grid)
				{
					cell.cell.Color = new Color(1, 1, 1, 1);
				}
				GetComponent<SpriteRenderer>().enabled = true;
			}
			else
			{
				if (M_GameManager.Instance.gameState != GAME_STATE.OVER) FlowerCannonLayerControl();
				foreach (var cell in grid)
				{
					cell.cell.Color = new Color(1, 1, 1, 0);
				}
				GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		/// <summary>
		/// Puts every flower back to its resting layer. Non-LINE bodies use sorting order -3 and
		/// their first child -1; LINE children go to z 0.01 and the line points to z 0.02. A LINE
		/// flower is visited once per covered cell, setting the same values each time.
		/// </summary>
		public void FlowerObjectLayerInit()
		{
			foreach (var flower in flowerObject)
			{
				O_Flower tmpFlower = flower.Value;
				if (tmpFlower.kind != CANNON_KIND.LINE)
				{
					flower.Value.GetComponent<SpriteRenderer>().sortingOrder = -3;
					flower.Value.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = -1;
				}
				else
				{
					tmpFlower.transform.GetChild(0).position = new Vector3(tmpFlower.transform.GetChild(0).position.x, tmpFlower.transform.GetChild(0).position.y, 0.01f);
					tmpFlower.transform.GetChild(1).position = new Vector3(tmpFlower.transform.GetChild(1).position.x, tmpFlower.transform.GetChild(1).position.y, 0.01f);
					LineRenderer tmpLineRenderer = tmpFlower.GetComponent<LineRenderer>();
					tmpLineRenderer.SetPosition(0, new Vector3(tmpLineRenderer.GetPosition(0).x, tmpLineRenderer.GetPosition(0).y, 0.02f));
					tmpLineRenderer.SetPosition(1, new Vector3(tmpLineRenderer.GetPosition(1).x, tmpLineRenderer.GetPosition(1).y, 0.02f));
				}
			}
		}
		/// <summary>
		/// Same as FlowerObjectLayerInit for LINE flowers, but non-LINE body and child both move to
		/// sorting order 0.
		/// </summary>
		public void FlowerCannonLayerControl()
		{
			foreach (var flower in flowerObject)
			{
				O_Flower tmpFlower = flower.Value;
				if (tmpFlower.kind != CANNON_KIND.LINE)
				{
					flower.Value.GetComponent<SpriteRenderer>().sortingOrder = 0;
					flower.Value.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 0;
				}
				else
				{
					tmpFlower.transform.GetChild(0).position = new Vector3(tmpFlower.transform.GetChild(0).position.x, tmpFlower.transform.GetChild(0).position.y, 0.01f);
					tmpFlower.transform.GetChild(1).position = new Vector3(tmpFlower.transform.GetChild(1).position.x, tmpFlower.transform.GetChild(1).position.y, 0.01f);
					LineRenderer tmpLineRenderer = tmpFlower.GetComponent<LineRenderer>();
					tmpLineRenderer.SetPosition(0, new Vector3(tmpLineRenderer.GetPosition(0).x, tmpLineRenderer.GetPosition(0).y, 0.02f));
					tmpLineRenderer.SetPosition(1, new Vector3(tmpLineRenderer.GetPosition(1).x, tmpLineRenderer.GetPosition(1).y, 0.02f));
				}
			}
		}
		/// <summary>
		/// Brings one flower to the front: sorting orders 1 and 2, or for a LINE flower negative z
		/// (-0.03 for the children, -0.02 for the line points), in front of the 0.01 and 0.02 used
		/// at rest.
		/// </summary>
		public void FlowerObjectLayerSelect(GameObject param)
		{
			if (param.GetComponent<O_Flower>().kind != CANNON_KIND.LINE)
			{
				param.GetComponent<SpriteRenderer>().sortingOrder = 1;
				param.transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 2;
			}
			else
			{
				param.transform.GetChild(0).position = new Vector3(param.transform.GetChild(0).position.x, param.transform.GetChild(0).position.y, -0.03f);
				param.transform.GetChild(1).position = new Vector3(param.transform.GetChild(1).position.x, param.transform.GetChild(1).position.y, -0.03f);
				LineRenderer tmpLineRenderer = param.GetComponent<LineRenderer>();
				tmpLineRenderer.SetPosition(0, new Vector3(tmpLineRenderer.GetPosition(0).x, tmpLineRenderer.GetPosition(0).y, -0.02f));
				tmpLineRenderer.SetPosition(1, new Vector3(tmpLineRenderer.GetPosition(1).x, tmpLineRenderer.GetPosition(1).y, -0.02f));
			}
		}

		/// <summary>
		/// Returns the GameObject of the cell at param.
		/// </summary>
		public GameObject GridToGameObject(GridPoint2 param)
		{
			return grid[param].gameObject;
		}
		//O_Flower를 바꿀 때 쓰이면 안되고 세팅존 게임 시작 시에만 써야함.
		public void GridAlphaControl(bool isActive)
		{
			// Shows or hides every cell and this renderer, without the click-state and layer
			// changes that ClickActiveGrid also makes.
			if (isActive)
			{
				foreach (var cell in grid)
				{
					cell.cell.Color = new Color(1, 1, 1, 1);
				}
				GetComponent<SpriteRenderer>().enabled = true;
			}
			else
			{
				foreach (var cell in grid)
				{
					cell.cell.Color = new Color(1, 1, 1, 0);
				}
				GetComponent<SpriteRenderer>().enabled = false;
			}
		}
		//O_Flower를 바꿀 때 쓰임.
		public void SelectGridAlphaControl(GridPoint2 tmpGrid)//변수에 그리드번호
		{
			// Greys every cell, then makes empty cells, the mother cell and the selected cell
			// white, plus every cell of the selection when it is a LINE flower. tmpGrid has to be
			// a key of flowerObject, or the lookup throws KeyNotFoundException.
			GetComponent<SpriteRenderer>().enabled = true;
			foreach (var cell in grid)
			{
				O_SetCell tmpCell = cell.cell;
				tmpCell.Color = Color.gray;
				if (tmpCell.cannonType == CANNON_KIND.EMPTY || tmpCell.cannonType == CANNON_KIND.MOTHER || grid[tmpGrid] == tmpCell)
				{
					tmpCell.Color = new Color(1, 1, 1, 1);
				}
				if (flowerObject[tmpGrid].kind == CANNON_KIND.LINE)
				{
					for (int i = 0; i < flowerObject[tmpGrid].whiteFlowerGrid.Count; ++i)
					{
						grid[flowerObject[tmpGrid].whiteFlowerGrid[i]].Color = new Color(1, 1, 1, 1);
					}
				}
			}
			// Runs after the loop, so the cell at (3, 4) ends grey even though the loop whitened
			// it as the mother cell.
			grid[new GridPoint2(3, 4)].Color = Color.gray;
		}
		/// <summary>
		/// Greys every occupied cell and leaves the empty cells white, then sets the cell at (3, 4)
		/// to white.
		/// </summary>
		public void SelectMotherGridAlphaControl()
		{
			GetComponent<SpriteRenderer>().enabled = true;
			foreach (var cell in grid)
			{
				O_SetCell tmpCell = cell.cell;
				tmpCell.Color = Color.gray;
				if (tmpCell.cannonType == CANNON_KIND.EMPTY)
				{
					tmpCell.Color = new Color(1, 1, 1, 1);
				}
			}
			grid[new GridPoint2(3, 4)].Color = Color.white;
		}
		#endregion
	}
}
