public enum Feedback {
    GoAgain,
    NiceCapture,
    NiceRun,
    GreatCapture,
    GreatRun,
    AIThinking
}
