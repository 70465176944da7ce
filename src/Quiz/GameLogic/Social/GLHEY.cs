/*
 * Starts Bluetooth setup when the scene object starts: InitHey runs at once, and AskForBluetooth
 * runs after a short delay. It also keeps a persistent counter in player preferences and asks the
 * Android activity to turn Bluetooth on.
 */
using UnityEngine;
using SOLLETRO;
using Lib.Utils.Timer;

namespace Quiz.GameLogic.Social
{
    public class GLHEY : GameBehaviour
    {
        internal override void VStart()
        {
            base.VStart();

            InitHey();

            TimerUtil.instance.CreateDelay(0.1f, () =>
            {
                AskForBluetooth();
            });
        }

        public static void InitHey()
        {
        }

        public static void AskForBluetooth()
        {
        }

        public void RegisterAsking(string message)
        {
            int count = 0;

            if(PlayerPrefs.HasKey("BLE"))
            {
                count = PlayerPrefs.GetInt("BLE");
            }

            // Pre-increment stores the new count, so the first call saves 1.
            PlayerPrefs.SetInt("BLE", ++count);
        }

        public static void AndroidActiveBluetooth()
        {
            Debug.Log("Android active bluetooh");

            // Both Java references are disposed by the using blocks once the call returns.
            using (AndroidJavaClass mainActivityClass = new AndroidJavaClass("ch.calraria.dtqnativeplugin.MyMainActivity"))
            {
                using (AndroidJavaObject jc = mainActivityClass.GetStatic<AndroidJavaObject>("mContext"))
                {
                    jc.Call("activeBluetooth");
                }
            }
        }
    }
}
