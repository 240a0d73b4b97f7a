/*
 * When the pointer enters this UI element, passes the configured string to the assigned menu's
 * Call method.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WNetriumMenuItem: MonoBehaviour, IPointerEnterHandler
{
public WNetriumMainMenu menu;
public string callOnSelect;

public void OnPointerEnter(PointerEventData eventData)
{
  menu.Call(callOnSelect);
}

}
