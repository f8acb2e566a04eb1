/*
 * Each frame, marks every inherited particle menu-active only while the menu's current key equals
 * this controller's key.
 */
using Assets.Scripts;
using UnityEngine;

public class MenuLevelParticlesController : LevelParticlesController
{
    [SerializeField] private string _menuControllerKey;

    public string BackdropKey;

    protected override void LateUpdate()
    {
        for (var i = 0; i < _particles.Length; i++)
        {
            _particles[i].SetActiveMenu(MenuController.CurrentKey == _menuControllerKey);
        }
    }
}
