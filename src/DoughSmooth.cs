/// <summary>
/// Smoothing modes for DoughModifier.smoothMode; 0 leaves the dough unsmoothed. The three Gauss
/// averages differ in their passes: 3 gives two, 4 gives four, the others one.
/// </summary>
public enum DoughSmooth
{
	GaussInnerProd = 1,
	GaussTrap = 2,
	GaussInnerSqrtThree = 3,
	GaussRounded = 4,
}
