/*
 * Splits a string into tokens on any of a set of delimiter characters, keeping its place in
 * _nCurPos between calls. Next skips runs of delimiters and yields only non-empty tokens, while
 * Next2 yields an empty token for each delimiter that directly follows another. Both methods
 * advance the same position, so mixing them continues where the last call stopped.
 */
using System;

namespace JaltaLio.DataAccess.Database
{
    public class StringTokenizer
    {
        private string _strSource;
        private char[] _delimChars;
        private int _nCurPos;

        public StringTokenizer(string data, char[] delimChars)
        {
            if (data == null) throw new ArgumentNullException("data");
            _strSource = data;
            _delimChars = delimChars;
        }

        //to separate each delimited token, return false at the end of the string
        public bool Next(ref string strNextToken)
        {
            strNextToken = "";
            //remove delim chars before the next "word"
            while ((_nCurPos < _strSource.Length) && (IsDelimiter(_strSource[_nCurPos]))) _nCurPos++;

            // Reached when only delimiters or nothing remained, so the token stays empty and false
            // ends the loop.
            if (_nCurPos >= _strSource.Length) return false;

            int nStartPos = _nCurPos;

            while ((_nCurPos < _strSource.Length) && (!IsDelimiter(_strSource[_nCurPos]))) _nCurPos++;

            strNextToken = _strSource.Substring(nStartPos, _nCurPos - nStartPos);
            return true;
        }

        //to separate each delimited token including empty token
        public bool Next2(ref string strNextToken)
        {
            strNextToken = "";
            // Example with ',' on "a,,b": calls return "a", then "" for the second comma, then
            // "b", then false; a trailing delimiter gives no final empty token.
            if ((_nCurPos < _strSource.Length) && (IsDelimiter(_strSource[_nCurPos])))
            {
                _nCurPos++;
                return true;
            }

            if (_nCurPos >= _strSource.Length) return false;

            int nStartPos = _nCurPos;

            while ((_nCurPos < _strSource.Length) && (!IsDelimiter(_strSource[_nCurPos]))) _nCurPos++;

            strNextToken = _strSource.Substring(nStartPos, _nCurPos - nStartPos);
            // Step past the delimiter that ended the token, so the next call does not report it as
            // an empty token.
            _nCurPos++;
            return true;
        }

        protected bool IsDelimiter(char c)
        {
            for (int i = 0; i < _delimChars.Length; i++)
                if (_delimChars[i] == c) return true;
            return false;
        }
    }
}
