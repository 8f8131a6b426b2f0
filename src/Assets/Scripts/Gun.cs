using UnityEngine;

[System.Serializable]
public class Gun
{
    public Sprite itemSprite; // the gun shown as the active item
    public Sprite ammoSprite; // a bullet of the gun
    public Sprite clipSprite; // a clip of the gun
    public bool reloadPerBullet; // whether the gun is reloaded a bullet at a time
    public int ammoPerClip; // the amount of ammo in one clip
}
