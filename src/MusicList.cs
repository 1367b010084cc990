/*
 * A carousel of MusicSelectItem entries in which only the selected item sits at the horizontal
 * center and the rest wait off screen. Setting Selected or SelectedIndex flags the new item,
 * records its index and swaps the song preview cue. MoveLeft and MoveRight slide the current item
 * out, advance the selection with wrap-around and slide the new item in, doing nothing while any
 * item is still moving. Update and Draw pass through to every item, and StopPreview silences the
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace HeadBanger
{
    public class MusicList : Drawable
    {
        private List<MusicSelectItem> _items = new List<MusicSelectItem>();
        private MusicSelectItem _selected;
        private int _selectedIndex;
        private Cue _currentCue;


        public MusicList(Vector2 position)
            : base(position)
        {
        }

        public void Clear()
        {
            _items.Clear();
        }

        public void Add(MusicSelectItem item)
        {
            // The first item added starts centered; later ones start at x = -400, off the left
            // edge, until a move brings them in.
            if (_items.Count == 0)
                item.Position2D = new Vector2(HeadBangerGame.ScreenWidth / 2, Position2D.Y);
            else
                item.Position2D = new Vector2(-400, Position2D.Y);

            _items.Add(item);
        }

        public MusicSelectItem Selected
        {
            get { return _selected; }
            // The value must not be null, because its Selected flag and its Sequence are read
            // below.
            set 
            {
                if (_selected != null)
                    _selected.Selected = false;

                _selected = value;
                _selected.Selected = true;
                
                // The index comes from a list search, so an item that is not in _items gives -1;
                // MoveLeft and MoveRight step from this index.
                _selectedIndex = _items.IndexOf(_selected);

                // Only one preview plays at a time: the old cue is stopped before the new one is
                // fetched and started.
                if (_currentCue != null)
                    _currentCue.Stop(AudioStopOptions.Immediate);

                _currentCue = AudioHelper.GetCue(Selected.Sequence.PreviewCueName);
                _currentCue.Play();
            }
        }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                _selectedIndex = value;
                // Goes through Selected, so the flag and the preview cue change along with the
                // index; an index outside 0..Count-1 makes the list throw.
                Selected = _items[_selectedIndex];
            }
        }

        public void MoveLeft(GameTime gameTime)
        {
            // Ignores the call while any item is still animating, so a held direction cannot stack
            // moves.
            foreach (MusicSelectItem item in _items)
            {
                if (item.Moving)
                    return;
            }

            // Move our selected one off to the left
            Selected.MoveLeft(gameTime, Vector2.Zero, new Vector2(-400, Selected.Position2D.Y));

            // Wraps from the last item to the first; for example, with 3 items, index 2 goes to 0.
            // The change also restarts the preview cue.
            if (SelectedIndex == _items.Count - 1)
                SelectedIndex = 0;
            else
                SelectedIndex++;

            // Move our new selected item in from the right
            Selected.MoveLeft(gameTime, new Vector2(1500, Selected.Position2D.Y), new Vector2(HeadBangerGame.ScreenWidth / 2, Selected.Position2D.Y));
        }

        public void MoveRight(GameTime gameTime)
        {
            foreach (MusicSelectItem item in _items)
            {
                if (item.Moving)
                    return;
            }

            // Move our selected one off to the right            
            Selected.MoveRight(gameTime, Vector2.Zero, new Vector2(1600, Selected.Position2D.Y));

            // Wraps the other way: index 0 goes to Count-1, which is 2 with 3 items.
            if (SelectedIndex == 0)
                SelectedIndex = _items.Count - 1;
            else
                SelectedIndex--;

            // Move our new selected item to the right
            Selected.MoveRight(gameTime, new Vector2(-400, Selected.Position2D.Y), new Vector2(HeadBangerGame.ScreenWidth / 2, Selected.Position2D.Y));
        }

        public override void Update(GameTime gameTime)
        {
            // Updates every item, not just the selected one, so an item sliding out finishes its
            // move.
            foreach (MusicSelectItem item in _items)
                item.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            foreach (MusicSelectItem item in _items)
                item.Draw(gameTime);
        }

        /// <summary>
        /// Callers need this when leaving, because otherwise the preview stops only when the
        /// selection changes.
        /// </summary>
        public void StopPreview()
        {
            if (_currentCue != null)
                _currentCue.Stop(AudioStopOptions.Immediate);
        }
    }
}
