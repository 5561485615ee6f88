/*
 * Picks a gamepad layout by asking the platform bridge whether input is enabled for each of three
 * names, then builds a table that maps game inputs to Unity joystick key codes.
 * CheckControllerPlugged must run before GetCode can return layout-specific codes; until the table
 * is filled, GetCode answers JoystickButton0 for every input. The chosen layout is kept in a
 * public static field, so InitKeyCodeController can also be called on its own after that field is
 * set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Valbezo
{
    public static class ControllerPlugged
    {
        public enum Controllers
        {
            PLAYSTATION,
            PLAYSTATION_PC,
            XBOX,
            NONE
        }

        /// <summary>
        /// The face buttons share values with the direction inputs (Y with UPBUTTON, A with
        /// DOWNBUTTON and so on), so both names read the same slot of the key-code table.
        /// </summary>
        public enum GameInput
        {
            UPBUTTON = 0,
            DOWNBUTTON = 1,
            LEFTBUTTON = 2,
            RIGHTBUTTON = 3,
            Y = 0,
            A = 1,
            X = 2,
            B = 3,
            BACK = 4,
            START = 5
        }

        /// <summary>
        /// Starts as the Xbox layout; CheckControllerPlugged keeps the previous value when none of
        /// the three names matches.
        /// </summary>
        public static Controllers _controllerPlugged = Controllers.XBOX;

        /// <summary>
        /// Indexed by the GameInput value and rebuilt by InitKeyCodeController, with eight codes
        /// for each layout.
        /// </summary>
        private static List<KeyCode> _controllerInputCode = new List<KeyCode>();

        public static void CheckControllerPlugged()
        {
            ValbezoDebug.Log("[ControllerPlugged] CheckControllerPlugged");
            
            // The names are checked in this order and the first match wins, so if input is enabled
            // for both the PLAYSTATION name and the 360 name, the PlayStation layout is chosen.
            if (PlatformBridge.Instance.IsInputEnabled(GetControllersName(Controllers.PLAYSTATION)))
            { //PS3
                ValbezoDebug.Log("[ControllerPlugged] PS3 controller is plugged");
                _controllerPlugged = Controllers.PLAYSTATION;
            }
            else if (PlatformBridge.Instance.IsInputEnabled(GetControllersName(Controllers.PLAYSTATION_PC)))
            { //PS3
                ValbezoDebug.Log("[ControllerPlugged] Config PS3 for PC controller is plugged");
                _controllerPlugged = Controllers.PLAYSTATION_PC;
            }
            else if (PlatformBridge.Instance.IsInputEnabled(GetControllersName(Controllers.XBOX)))
            { //XBOX 360
                ValbezoDebug.Log("[ControllerPlugged] Config X-BOX controller is plugged");
                _controllerPlugged = Controllers.XBOX;
            }

            InitKeyCodeController();
        }

        private static string GetControllersName(Controllers controller)
        {
            switch (controller)
            {
                case Controllers.PLAYSTATION:
                    return "PLAYSTATION";
                case Controllers.PLAYSTATION_PC:
                    return "Motioninjoy";
                case Controllers.XBOX:
                    return "360";
            }
            return string.Empty;
        }

        public static void InitKeyCodeController()
        {
            // Cleared first so that a repeated call rebuilds the table instead of appending a
            // second set of eight codes.
            _controllerInputCode.Clear();
            // Each branch adds codes in GameInput order: slot 0 up/Y, 1 down/A, 2 left/X, 3
            // right/B, 4 back, 5 start, followed by two more codes.
            if (_controllerPlugged == Controllers.PLAYSTATION)
            {
                _controllerInputCode.Add(KeyCode.JoystickButton1); //GameInput.UPBUTTON triangle
                _controllerInputCode.Add(KeyCode.JoystickButton2); //GameInput.DOWNBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton3); //GameInput.LEFTBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton0); //GameInput.RIGHTBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton6);
                _controllerInputCode.Add(KeyCode.JoystickButton7);
                _controllerInputCode.Add(KeyCode.JoystickButton4);
                _controllerInputCode.Add(KeyCode.JoystickButton5);

            }
            else if(_controllerPlugged == Controllers.PLAYSTATION_PC)
            {
                _controllerInputCode.Add(KeyCode.JoystickButton0); //GameInput.UPBUTTON triangle
                _controllerInputCode.Add(KeyCode.JoystickButton2); //GameInput.DOWNBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton1); //GameInput.LEFTBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton3); //GameInput.RIGHTBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton6);
                _controllerInputCode.Add(KeyCode.JoystickButton7);
                _controllerInputCode.Add(KeyCode.JoystickButton4);
                _controllerInputCode.Add(KeyCode.JoystickButton5);
            }
            else //XBOX
            {
                // NONE also lands in this branch and gets the Xbox table.
                _controllerInputCode.Add(KeyCode.JoystickButton3); //GameInput.UPBUTTON triangle
                _controllerInputCode.Add(KeyCode.JoystickButton0); //GameInput.DOWNBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton2); //GameInput.LEFTBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton1); //GameInput.RIGHTBUTTON
                _controllerInputCode.Add(KeyCode.JoystickButton6);
                _controllerInputCode.Add(KeyCode.JoystickButton7);
                _controllerInputCode.Add(KeyCode.JoystickButton4);
                _controllerInputCode.Add(KeyCode.JoystickButton5);
            }
        }

        public static KeyCode GetCode(GameInput input)
        {
            // Example: with the Xbox table, GetCode(GameInput.A) reads slot 1 and returns
            // JoystickButton0.
            if (_controllerInputCode.Count > 0)
            {
                return _controllerInputCode[(int) input];
            }
            else return KeyCode.JoystickButton0;
        }
    }
}
