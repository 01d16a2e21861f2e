/// <summary>
/// Internal class with no fields, methods or other members.
/// </summary>
class ci {
}
