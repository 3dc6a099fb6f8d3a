namespace BradeRio
{
    /// <summary>
    /// A numbered message. Number 0 with an empty text is the first entry SolleVioObject adds.
    /// </summary>
    public class Errors
    {
        public int error_number { get; set; }
        public string error_message { get; set; }

        public Errors()
        {

        }

        public Errors(int error_number, string error_message)
        {
            this.error_number = error_number;
            this.error_message = error_message;
        }
    }
}
