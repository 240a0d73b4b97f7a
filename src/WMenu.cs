/*
 * Keeps a stack of opened menus in static fields: currentMenu is the active one and previousMenus
 * holds those opened before it. Open pushes the old current menu unless it is reopening through
 * Back, and Back pops it. previousMenus has to hold a list before the first Open or Back.
 * MenuUpdate is meant to run every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class WMenu : MonoBehaviour
{
    public GameObject firstSelected;
    public EventSystem eventSystem;
    
    public WMenu[] subMenus;
    public bool isMenu = true;

    public static WMenu currentMenu;
    public static List<WMenu> previousMenus;
    public static Vector2 mousePos;
    public static Vector2 mouseDelta;
    public static void MenuUpdate()
    {
        // With nothing selected, firstSelected is reselected so navigation has a starting point
        // again.
        if (currentMenu != null)
            if (currentMenu.eventSystem.currentSelectedGameObject == null)
                currentMenu.eventSystem.SetSelectedGameObject(currentMenu.firstSelected);
        // The delta is measured against the previous call, so the first call measures from the
        // origin.
        mouseDelta = (Vector2)Input.mousePosition - mousePos;
        mousePos = Input.mousePosition;
    }
    public void Open(bool back = false)
    {
        gameObject.SetActive(true);
        // A non-menu object is only activated, never pushed or made current.
        if (isMenu)
        {
            eventSystem.enabled = true;
            eventSystem.SetSelectedGameObject(firstSelected);
            WGame.EnableMouse(true);
            // Back passes true so the menu it restores isn't pushed a second time.
            if (!back)
                previousMenus.Add(currentMenu);
            currentMenu = this;
        }
    }
    public void Close(bool keepMouse = true)
    {
        // Sub menus are closed recursively and always keep the mouse.
        if (subMenus != null)
            foreach (WMenu child in subMenus)
                child.Close(true);
        gameObject.SetActive(false);
        if (isMenu)
        {
            eventSystem.enabled = false;
            if (!keepMouse)
                WGame.EnableMouse(false);
        }
    }
    public static void Back()
    {
        // Needs a non-empty stack; the first menu opened pushes the then-null currentMenu, so
        // there is nothing to go back to from it and it stays open.
        if (previousMenus[previousMenus.Count - 1] == null) return;
        currentMenu.Close();
        previousMenus[previousMenus.Count - 1].Open(true);
        previousMenus.RemoveAt(previousMenus.Count - 1);
    }
    public static void ChangeMenu(WMenu to)
    {
        // Needs a current menu; the target is pushed as Open runs without back.
        currentMenu.Close();
        to.Open();
    }
}
