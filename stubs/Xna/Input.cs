// Stand-in for the XNA Framework 3.1, which can't be had here (Windows and DirectX 9 only).
// The input devices read standard input, one line a frame. Its words are the keys held during
// that frame, as Keys names them; `x,y` puts the mouse cursor there for that frame (else it stays
// where it was, or where Mouse.SetPosition put it); `left` holds the left button; `show` prints
// the frame's draw calls. No game pad is connected.
using System;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Input
{
    public enum Keys
    {
        A,
        D,
        S,
        V,
        W,
        Escape,
    }

    public enum ButtonState
    {
        Released,
        Pressed,
    }

    /// <summary>
    /// Sets the devices' states from one line of input.
    /// </summary>
    internal static class InputFrame
    {
        /// <summary>
        /// Returns whether the line asks to show the frame.
        /// </summary>
        public static bool Read(string line)
        {
            bool show = false;
            List<Keys> keys = new List<Keys>();
            Mouse.leftButton = ButtonState.Released;
            foreach (string word in line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] xy = word.Split(',');
                Keys key;
                if (word == "show")
                    show = true;
                else if (word == "left")
                    Mouse.leftButton = ButtonState.Pressed;
                else if (xy.Length == 2)
                    Mouse.SetPosition(int.Parse(xy[0]), int.Parse(xy[1]));
                else if (Enum.TryParse(word, out key))
                    keys.Add(key);
            }
            Keyboard.state = new KeyboardState(keys.ToArray());
            return show;
        }
    }

    public struct KeyboardState
    {
        Keys[] pressedKeys;

        public KeyboardState(params Keys[] keys)
        {
            pressedKeys = keys;
        }

        public bool IsKeyDown(Keys key)
        {
            return pressedKeys != null && Array.IndexOf(pressedKeys, key) >= 0;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }
    }

    public static class Keyboard
    {
        internal static KeyboardState state;

        public static KeyboardState GetState()
        {
            return state;
        }
    }

    public struct MouseState
    {
        int x;
        int y;
        ButtonState leftButton;

        public MouseState(int x, int y, ButtonState leftButton)
        {
            this.x = x;
            this.y = y;
            this.leftButton = leftButton;
        }

        public int X { get { return x; } }
        public int Y { get { return y; } }
        public ButtonState LeftButton { get { return leftButton; } }
    }

    public static class Mouse
    {
        static int x;
        static int y;
        internal static ButtonState leftButton;

        public static MouseState GetState()
        {
            return new MouseState(x, y, leftButton);
        }

        public static void SetPosition(int x, int y)
        {
            Mouse.x = x;
            Mouse.y = y;
        }
    }

    public struct GamePadButtons
    {
        public ButtonState Back { get { return ButtonState.Released; } }
    }

    public struct GamePadState
    {
        public GamePadButtons Buttons { get { return new GamePadButtons(); } }
    }

    /// <summary>
    /// No game pad is connected, so every button is released.
    /// </summary>
    public static class GamePad
    {
        public static GamePadState GetState(PlayerIndex playerIndex)
        {
            return new GamePadState();
        }
    }
}
