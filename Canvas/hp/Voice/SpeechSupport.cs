using System;
using System.Linq;
using System.Speech.Recognition;

namespace HP.Voice
{
    /// <summary>
    /// Listens on the default microphone for a set of phrases and reports each one heard. Without
    /// a recognizer or a microphone it stays silent.
    /// </summary>
    public class SpeechSupport
    {
        /// <summary>
        /// Results heard with less confidence than this are ignored.
        /// </summary>
        private const float MIN_CONFIDENCE = 0.6f;

        public delegate void ProcessCommand(string command);
        public event ProcessCommand OnProcessCommand;

        private SpeechRecognitionEngine Engine;
        private bool Listening;

        public void InitializeSpeech()
        {
            try
            {
                Engine = new SpeechRecognitionEngine();
                Engine.SetInputToDefaultAudioDevice();
                Engine.SpeechRecognized += new EventHandler<SpeechRecognizedEventArgs>(Engine_SpeechRecognized);
            }
            catch
            {
                if (Engine != null)
                    Engine.Dispose();
                Engine = null;
            }
        }

        public void UninitializeSpeech()
        {
            if (Engine != null)
            {
                Engine.Dispose();
                Engine = null;
            }
        }

        /// <summary>
        /// Adds the phrases as one more grammar, or replaces every grammar when append is false.
        /// </summary>
        public void UpdateSpeechGrammar(string[] phrases, bool append)
        {
            if (Engine == null)
                return;
            if (!append)
                Engine.UnloadAllGrammars();
            string[] words = phrases.Where(p => !string.IsNullOrEmpty(p)).Distinct().ToArray();
            if (words.Length > 0)
                Engine.LoadGrammar(new Grammar(new GrammarBuilder(new Choices(words))));
        }

        public void StartSpeech()
        {
            if (Engine != null && !Listening && Engine.Grammars.Count > 0)
            {
                Engine.RecognizeAsync(RecognizeMode.Multiple);
                Listening = true;
            }
        }

        public void StopSpeech()
        {
            if (Engine != null && Listening)
            {
                Engine.RecognizeAsyncCancel();
                Listening = false;
            }
        }

        private void Engine_SpeechRecognized(object sender, SpeechRecognizedEventArgs e)
        {
            if (e.Result.Confidence >= MIN_CONFIDENCE && OnProcessCommand != null)
                OnProcessCommand(e.Result.Text);
        }
    }
}
