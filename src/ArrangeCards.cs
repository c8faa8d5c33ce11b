// the deck of the online game, stacked as the local game's
public class ArrangeCards : GameArrangeCards {
}
