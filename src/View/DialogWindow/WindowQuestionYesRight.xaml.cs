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
        /// Left at the enum default when the window is closed any other way than with the buttons.
        /// </summary>
        public EnumAnswerToQuestion Answer { get; private set; }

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
