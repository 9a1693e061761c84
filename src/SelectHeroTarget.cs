// What the hero chosen on FormSelectHeroLite is for: the story or a versus fight.
public enum SelectHeroTarget
{
	Story,
	Versus
}
