/// <summary>
/// Empty internal class with no fields, methods or other members declared.
/// </summary>
class bg
{

}
