/// <summary>
/// Six languages valued 0 to 5, English first and default.
/// </summary>
public enum Language
{ 
    English, Polish, French, German, Spanish, Italian
}
