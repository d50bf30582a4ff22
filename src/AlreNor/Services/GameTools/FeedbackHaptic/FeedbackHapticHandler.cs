namespace AlreNor.Services.GameTools.FeedbackHaptic
{
    using UnityEngine;

    /// <summary>
    /// Advanced feedback types and their uses me be found at:
    /// https://c.s-microsoft.com/en-us/CMSImages/Sense_Interaction_and_Motion-Taptics_VE_Haptics_Design_Guidelines.pdf?version=85dac010-07b0-e2ed-10f8-cbc4bcefc012
    /// </summary>
    public static class FeedbackHapticHandler
    {
		/// <summary>
		/// The only switch that makes Trigger vibrate. While it is false, Trigger only logs.
		/// </summary>
		public static bool EnableForAndroid = false;

        /// <summary>
        /// If true, will log what is happening to console
        /// </summary>
        public static bool Debug = true;

        private static bool _feedbackGeneratorsSetUp;

        /// <summary>
        /// Used on Android only
        /// </summary>
        private static void _instantiateFeedbackGenerator(int id) { }
        private static void _prepareFeedbackGenerator(int id) { }
        private static void _releaseFeedbackGenerator(int id) { }
        /// <summary>
        /// Handheld.Vibrate has no strength setting. Only types ordered at or after ImpactHeavy in
        /// the enum vibrate; lighter types do nothing.
        /// </summary>
        private static void _triggerFeedbackGenerator(int id, bool advanced) {
			if (EnableForAndroid && id >= (int)FeedbackHapticType.ImpactHeavy){
				Handheld.Vibrate();
			}
		}

        /// <summary>
        /// Reports the flag only; no platform check is made here.
        /// </summary>
        public static bool IsSupportedForPlateform
        {
            get { return EnableForAndroid; }
        }

        /// <summary>
        /// This is the standard call to make in order to use haptic feedback
        /// </summary>
        /// <param name="feedbackHapticType"></param>
        public static void Trigger(FeedbackHapticType feedbackHapticType)
        {
            // Init runs first so the generators are set up before the first trigger.
            Init();
            TriggerFeedbackGenerator((int)feedbackHapticType, false);
        }

        /// <summary>
        /// This sets up/prepares the feedback generators (all of them).
        /// </summary>
        private static void Init()
        {
            if (_feedbackGeneratorsSetUp)
            {
                // Already set up
                return;
            }

            // Ids are enum ordinals, so this sets up the first five FeedbackHapticType values.
            for (var i = 0; i < 5; i++)
            {
                // Instantiate the engines for fast handling
                InstantiateFeedbackGenerator(i);
            }

            // The flag is static, so setup happens once per run of the app.
            _feedbackGeneratorsSetUp = true;
        }

        private static void InstantiateFeedbackGenerator(int id)
        {
            if (Debug) {
                // The Debug field hides UnityEngine.Debug inside this class, which is why the full
                // name is needed.
                UnityEngine.Debug.Log("Instantiate iOS feedback generator " + (FeedbackHapticType)id);
            }
            _instantiateFeedbackGenerator(id);
        }

        private static void PrepareFeedbackGenerator(int id)
        {
            if (Debug) {
                UnityEngine.Debug.Log("Prepare iOS feedback generator " + (FeedbackHapticType)id);
            }
            _prepareFeedbackGenerator(id);
        }

        private static void TriggerFeedbackGenerator(int id, bool advanced)
        {
            if (Debug) {
                UnityEngine.Debug.Log("Trigger iOS feedback generator " + (FeedbackHapticType)id + ", advanced mode: " + advanced);
            }
            _triggerFeedbackGenerator(id, advanced);
        }

        private static void ReleaseFeedbackGenerator(int id)
        {
            if (Debug) {
                UnityEngine.Debug.Log("Release iOS feedback generator " + (FeedbackHapticType)id);
            }
            _releaseFeedbackGenerator(id);
        }
    }
}
