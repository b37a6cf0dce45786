using NorvelixLibrary.EnumList;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Gamelogic.Grids2
{
    /// <summary>
    /// Sits on the grid object and turns a tap on the grid into CLICK_GRID with the tapped cell.
    /// The tap goes from screen to world through the main camera and from world to cell through
    /// the grid's map; a tap outside the grid posts nothing.
    /// </summary>
    public class GridEventTrigger : MonoBehaviour, IPointerClickHandler
    {
        public bool isPossibleClick = true;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (!isPossibleClick)
            {
                return;
            }
            Vector3 worldPos = Camera.main.ScreenToWorldPoint(eventData.position);
            GridPoint2 point = GetComponent<O_Sets>().GridMap.WorldToGrid(worldPos);
            if (point.X >= 0 && point.X < SettingVar.GRID_WIDTH && point.Y >= 0 && point.Y < SettingVar.GRID_HEIGHT)
            {
                M_EventManager.Instance.PostNotification(EVENT_TYPE.CLICK_GRID, this, point);
            }
        }
    }
}
