using RalriNia.Model.Enums;
using System.Windows;

namespace RalriNia.View.DialogWindow
{
    /// <summary>
    /// Логика взаимодействия для WindowQuestionYesRight.xaml
    /// </summary>
    public partial class WindowQuestionYesRight : Window
    {
        /// <summary>
        /// No until Yes is pressed, so closing the window without a button answers No.
        /// </summary>
        public EnumAnswerToQuestion Answer { get; private set; } = EnumAnswerToQuestion.No;

        /// <summary>
        /// Same as the YesLeft dialog, but with Yes placed to the right of No.
        /// </summary>
        public WindowQuestionYesRight(string questionText)
        {
            InitializeComponent();
            btnQuestionText.Text = questionText;
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = EnumAnswerToQuestion.No;
            this.Close();
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            this.Answer = EnumAnswerToQuestion.Yes;
            this.Close();
        }
    }
}
