/*
 * Tile that shows a sprite picked at random from sprites each time its data is fetched, turned by
 * a fixed quarter-turn step.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

[CreateAssetMenu(menuName = "Tiles/Rotatable Random Tile")]
public class RotatableRandomTile : Tile
{
    public Sprite[] sprites;

    public enum Rotation { Deg0, Deg90, Deg180, Deg270 }
    public Rotation rotation;
    
    public override void GetTileData(Vector3Int position, ITilemap tilemap, ref TileData tileData)
    {
        base.GetTileData(position, tilemap, ref tileData);
        // With no sprites, the sprite set by the base tile stays.
        if (sprites != null && sprites.Length > 0) // Choose a random sprite
        {
            int randomIndex = Random.Range(0, sprites.Length);
            tileData.sprite = sprites[randomIndex];
        }

        // Enum order gives the angle: Deg270 is 3, so 3 × 90 = 270 degrees about z.
        float degree = (int)rotation * 90f;
        tileData.transform = Matrix4x4.Rotate(Quaternion.Euler(0, 0, degree));
    }
}
