public enum Setting {
    Difficulty,
    StonesPerPit,
    Hardcore,
    PlayerType,
    Feedback,
    PlaySpeed,
    InSpace
}
