/*
 * The factions of the shipped cards. Each side has a neutral faction for cards of no faction.
 */
public enum Faction
{
    NeutralCorp,
    NeutralRunner,
    Meridian,
    Ostrakon,
    Drifters,
    Tinkerers,
}
