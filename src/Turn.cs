public enum Turn {
    Player1,
    Player2
}
