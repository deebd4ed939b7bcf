/*
 * Displays the selected map texture as a sprite sized and centred to the map. Start caches the
 * SpriteRenderer and the session, then subscribes to MapSizeChanged. That handler only sets a
 * dirty flag, so the next Update does the work once per change. Update either loads the sprite
 * from Resources "MapTextures/<name>" or hides the renderer when the texture is "None". Only
 * MapSizeChanged sets the flag.
 */
using BlendModes;

using UnityEngine;

namespace View.Views
{
    public class MapTextureHandler : MonoBehaviour
    {
        private BlendModeEffect _blendEffect;
        private SpriteRenderer _spriteRenderer;
        private bool _dirty;
        private MapSettingsController _settingsViewModel;

        private void Start()
        {
            _blendEffect = GetComponent<BlendModeEffect>();
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _settingsViewModel = AppBootstrap.Session;
            _settingsViewModel.MapSizeChanged += (x,y) => _dirty = true;
        }

        private void Update()
        {
            if (_dirty)
            {
                _dirty = false;
                if (_settingsViewModel.MapTexture.Value != "None")
                {
                    _spriteRenderer.sprite = Resources.Load<Sprite>($"MapTextures/{_settingsViewModel.MapTexture.Value}");
                    // Uses integer division. With MapSizeX 40, MapSizeY 30 and Padding 4, the
                    // sprite is placed at (22, -17, -1000).
                    _spriteRenderer.transform.position = new Vector3(((int)_settingsViewModel.MapSizeX + (int)_settingsViewModel.Padding) / 2, ((int)_settingsViewModel.MapSizeY + (int)_settingsViewModel.Padding) / -2, -1000);
                    _spriteRenderer.size = new Vector2((int)_settingsViewModel.MapSizeX, (int)_settingsViewModel.MapSizeY);
                    _spriteRenderer.enabled = true;
                }
                else
                {
                    _spriteRenderer.enabled = false;
                }
            }
        }
    }
}
